using System;

namespace Rhino.Runtime.Code.Execution
{
	/// <summary>
	/// Asynchenous Run result object that wraps the exception and success flag that is
	/// available after execution has finished.
	/// </summary>
	public sealed class AsyncRunResult
	{
		private readonly bool _success;
		private readonly Exception _exception;

		/// <summary>
		/// Constructor to create AsyncRunResult with a success flag
		/// and an exception.
		/// </summary>
		public AsyncRunResult(bool success, Exception exception = null)
		{
			_success = success;
			_exception = exception;
		}

		/// <summary>
		/// Gives you the exception if Run failed to complete without 
		/// any exceptions.
		/// </summary>
		/// <remarks>
		/// Checks the success flag, which is set true if run was 
		/// compleate successfuly, i.e. without any handled or 
		/// unhandled exceptions.
		/// 
		/// The method will return a value of false that indicates
		/// completed without success, in which case the exception
		/// is provided as an out parameter. 
		/// 
		/// </remarks>
		public bool TryOut(out Exception exception)
		{
			exception = null;
			if (_success)
				return true;

			if (_exception is ExecuteException)
				exception = (ExecuteException)_exception;
			else
				exception = new ExecuteException(_exception);

			return false;
		}
	}
}
