using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using IXVEVO.Ralvidor.Common.Diagnostic;
using System.Collections.Generic;
using System.IO;
using System;
using IXVEVO.Ralvidor.Connector.Base.Web;

namespace IXVEVO.Ralvidor.Connector.Ext.Web
{
    public class FileReaderData
    {
        public bool Success { get; set; }

        public IEnumerable<string> Lines { get; set; }
    }

    [RoutePrefix("api/fileReader")]
    public class FileReaderController : BaseInternalController
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(FileReaderController));

        [ApiExplorerSettings(IgnoreApi = true)]
        [Route("")]
        [AllowAnonymousAccess]
        public async Task<FileReaderData> Post()
        {
            var list = new List<string>(); // to be returned
            using (Stream stream = await Request.Content.ReadAsStreamAsync())
            using (var reader = new StreamReader(stream))
            {
                try
                {
                    while (!reader.EndOfStream)
                        list.Add(reader.ReadLine());
                }
                catch (OutOfMemoryException e)
                {
                    Tracer.CriticalMsg($"Out of memory exception occurred in FileReaderController: {e.Message}");
                    return new FileReaderData
                    {
                        Success = true,
                        Lines = list
                    };
                }
            }

            return new FileReaderData
            {
                Success = true,
                Lines = list
            };
        }
    }
}
