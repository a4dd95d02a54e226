using IXVEVO.Ralvidor.Common.Diagnostic;
using IXVEVO.Ralvidor.Common.Code.EventRouter;
using IXVEVO.Ralvidor.Common.Api.Proxy;
using IXVEVO.Ralvidor.Common.Utility;
using System.Net.Http;
using System.Web.Http;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
	public class AskForWorkMessage
	{
		/// <summary>
		/// The transaction id from our message queueing service.
		/// </summary>
		public string TransactionId { get; set; }
	}

	[RoutePrefix("api/workrequestor")]
	public class WorkRequestorController : BaseInternalController
	{
		private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(WorkRequestorController));

		private readonly ILocalEventRouter eventRouter;
		public WorkRequestorController() : base()
		{
			// The event router is taken from the shared ConnectorContext, not passed in.
			eventRouter = ConnectorContext.EventRouter; 
		}

		
		/// <summary>
		/// Constructor for unit testing
		/// </summary>
		internal WorkRequestorController(ILocalEventRouter router)
		{
			// A null router leaves eventRouter null rather than falling back to ConnectorContext.
			if (router != null)
			{
				eventRouter = router;
			}
		}

	}
}
