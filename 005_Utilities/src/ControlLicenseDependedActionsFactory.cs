using Interfaces;
using Fendavel.CommonUtils;

namespace Utilities
{
	public sealed class ControlLicenseDependedActionsFactory : IControlStateDependendActionsFactory
	{
		private ITraceFactory traceFactory;

		public ControlLicenseDependedActionsFactory(ITraceFactory tFactory)
		{
			this.traceFactory = tFactory;
		}
		/// <summary>
		/// Each call returns a new, separate instance that shares only the trace factory, with init
		/// as its starting state.
		/// </summary>
		public IControlStateDependActions<STATE> Create<STATE>(STATE init) where STATE : new()
		{
			return new ControlLicenseDependedActions<STATE>(this.traceFactory, init);
		}
	}
}
