/*
 * Raises an event one handler at a time, so a subscriber that throws does not stop the rest from
 * running.
 */
using System;
using System.ComponentModel;

namespace Util {
	public class RaiseEventArgs {
		/// <summary>
		/// デリゲートを呼び出す関数
		/// </summary>
		/// <param name="e">イベントデリゲート</param>
		/// <param name="sender">送信元オブジェクト</param>
		/// <param name="a">引数</param>
		public static void RaiseEvent<TEventArgs>(EventHandler<TEventArgs> e, object sender, TEventArgs a) where TEventArgs : EventArgs {
			if(e != null) {
				foreach(var d in e.GetInvocationList()) {
					var eh = (EventHandler<TEventArgs>)d;
					var syncer = eh.Target as ISynchronizeInvoke;
					try {
						// Targets such as UI controls that need their own thread get the call
						// marshalled through Invoke, which blocks until the handler finishes.
						if(syncer != null && syncer.InvokeRequired) {
							syncer.Invoke(eh, new object[] { sender, a });
						} else {
							eh(sender, a);
						}
					} catch { }
				}
			}
		}
	}
}
