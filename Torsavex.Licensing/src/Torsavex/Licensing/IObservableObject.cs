namespace Torsavex.Licensing {
  /// <summary>
  /// Interface representing observable object
  /// </summary>
	public interface IObservableObject {

		/// <summary>
		/// Listeners attached here receive every later Notify until detached.
		/// </summary>
		void Attach(IObjectListener listener);
		void Detach(IObjectListener listener);

		void Notify(params object[] args);
	}
}
