namespace Torsavex.Licensing {
	/// <summary>
	/// Interface representing a listener Attached to the validator
	/// </summary>
	public interface IObjectListener {
		/// <summary>
		/// Called by the observable object with the arguments passed to its Notify.
		/// </summary>
		void Update(IObservableObject observable, params object[] args);
	}
}
