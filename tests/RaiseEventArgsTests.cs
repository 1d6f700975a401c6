/*
 * Shows that RaiseEvent calls each handler of a multicast delegate on its own, so a handler that
 * throws does not stop the rest. A handler whose target is an ISynchronizeInvoke reporting
 * InvokeRequired runs through that target's Invoke.
 */
using System;
using System.ComponentModel;
using Util;
using Xunit;

namespace XBeeController.Tests {
	public class RaiseEventArgsTests : ISynchronizeInvoke {
		private int mInvoked, mHandled;

		public bool InvokeRequired => true;
		public object Invoke(Delegate method, object[] args) {
			this.mInvoked++;
			return method.DynamicInvoke(args);
		}
		public IAsyncResult BeginInvoke(Delegate method, object[] args) => throw new NotSupportedException();
		public object EndInvoke(IAsyncResult result) => throw new NotSupportedException();
		private void Handler(object sender, EventArgs e) => this.mHandled++;

		[Fact]
		public void RunsEveryHandlerThroughItsInvoker() {
			var ran = 0;
			EventHandler<EventArgs> e = (sender, a) => throw new InvalidOperationException();
			e += (sender, a) => ran++;
			e += this.Handler;
			RaiseEventArgs.RaiseEvent(e, this, EventArgs.Empty);
			Assert.Equal(1, ran);
			// An Invoke count of 1 shows that the two lambdas, whose targets are not this object,
			// were called directly.
			Assert.Equal((1, 1), (this.mInvoked, this.mHandled));
		}
	}
}
