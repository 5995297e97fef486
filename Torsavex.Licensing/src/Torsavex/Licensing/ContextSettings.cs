using System;

namespace Torsavex.Licensing
{
	/// <summary>
	/// Additional settings for the context
	/// </summary>
	public class ContextSettings
	{
		TimeSpan? _refreshtime;
		bool _checkSystemTimeRollback;

		/// <summary>
		/// Gets or sets how often the user should validated.
		/// </summary>
		/// <value>The refresh time.</value>
		public TimeSpan? RefreshTime
		{
			get { return _refreshtime; }
			set { _refreshtime = value; }
		}
		/// <summary>
		/// Check whether system clock was moved back since the last time the license was validated
		/// </summary>
		public bool CheckSystemTimeRoollback
		{
			get { return _checkSystemTimeRollback; }
			set { _checkSystemTimeRollback = value; }
		}
	}
}
