/*
 * Event data holding one value that is fixed when the args are built.
 */
namespace Util {
	public class ReadOnlyEventArgs<T> : System.EventArgs {
		public T Parameter { get; private set; }
		
		public ReadOnlyEventArgs(T input) {
			this.Parameter = input;
		}
	}
}
