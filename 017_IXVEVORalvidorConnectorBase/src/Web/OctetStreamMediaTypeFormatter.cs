using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using IXVEVO.Ralvidor.Common.Diagnostic;

namespace IXVEVO.Ralvidor.Connector.Base.Web
{
    /// <summary>
    /// Content must be Application/Octet-Stream to work.
    /// </summary>

    public class OctetStreamMediaTypeFormatter : MediaTypeFormatter
    {
        private static readonly ITracer Tracer = InstrumentationFactory.CreateTracer(typeof(OctetStreamMediaTypeFormatter));
        /// <summary>
        /// Only exact byte[] is read or written; CanReadType and CanWriteType both compare against
        /// this type, so the formatter is never chosen for any other type.
        /// </summary>
        private static Type supportedType = typeof(Byte[]);
        ///<summary>
        /// Initializes a new instance of the <see cref="OctetStreamMediaTypeFormatter"/> class.
        /// </summary>
        public OctetStreamMediaTypeFormatter() : this(false)
        { }

        /// <summary>
        /// isAsync decides how the unstarted tasks built below are run: false runs them on the
        /// calling thread before the method returns, true queues them on the default task
        /// scheduler.
        /// </summary>
        public OctetStreamMediaTypeFormatter(bool isAsync)
        {
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("application/octet-stream"));
            this.IsAsync = isAsync;
        }

        public bool IsAsync
        {
            get { return isAsync; }
            set { isAsync = value; }
        }
        private bool isAsync;
        ///<summary>
        /// Determine whether this <see cref="T:System.Net.Http.Formatting.MediaTypeFormatter"/> can read objects
        /// of the specified <paramref name="type"/>.
        ///</summary>
        ///
        ///<returns>
        /// true if objects of this <paramref name="type"/> can be read, otherwise
        /// false.
        ///</returns>
        ///
        ///<param name="type">The type of object that will be read.</param>
        public override bool CanReadType(Type type)
        {
            return type == supportedType;
        }

        ///<summary>
        /// Determine whether the <see cref="T:System.Net.Http.Formatting.MediaTypeFormatter"/> can serialize an instance
        /// of the specified <paramref name="type"/>.
        ///</summary>
        ///
        ///<returns>
        /// true if an object of this <paramref name="type"/> can be serialized, otherwise
        /// false.
        ///</returns>
        ///
        ///<param name="type">The type of object that will be serialized.</param>
        public override bool CanWriteType(Type type)
        {
            return type == supportedType;
        }

        public override Task<object> ReadFromStreamAsync(Type type, Stream readStream, HttpContent content,
            IFormatterLogger formatterLogger)
        {
            try
            {
                // GetReadTask returns a task that has not been started, so it must be started here
                // or anyone awaiting it would wait forever.
                var task = GetReadTask(readStream);
                if (isAsync)
                {
                    task.Start();
                }
                else
                {
                    task.RunSynchronously();
                }
                return task;
            }
            catch (Exception e)
            {
                Tracer.CriticalMsg("et=SDA, msg=Caught Exception doing SNMP work", e);
                throw;
            }
        }
        public override Task WriteToStreamAsync(Type type, object value, Stream writeStream, HttpContent content, System.Net.TransportContext transportContext)
        {
            try
            {
                // A null body is written as zero bytes rather than failing the cast below.
                if(null == value) value = new Byte[0];
                // The cast relies on CanWriteType having limited this formatter to byte[].
                var task = GetWriteTask(writeStream, (Byte[]) value);
                if (isAsync)
                {
                    task.Start();
                }
                else
                {
                    task.RunSynchronously();
                }
                return task;
            }
            catch (Exception e)
            {
                Tracer.CriticalMsg("et=SDA, msg=Caught Exception doing SNMP work", e);
                throw;
            }
        }
        private static Task<object> GetReadTask(Stream stream)
        {
            return new Task<object>(() =>
            {
                // The whole request body is copied into memory and returned as one byte[]; an
                // empty body yields an empty array.
                using (var ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    return ms.ToArray();
                }
            });
        }
        
        private static Task GetWriteTask(Stream stream, Byte[] data)
        {
            return new Task(() =>
            {
                // Wrapping the array in a MemoryStream lets Stream.CopyTo write it in chunks; an
                // empty array writes nothing.
                using (MemoryStream ms = new MemoryStream(data))
                {
                    ms.CopyTo(stream);
                }
                return;
            });
        }
    }

}
