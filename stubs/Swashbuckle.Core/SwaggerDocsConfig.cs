// Stand-in for Swashbuckle.Core's SwaggerDocsConfig: the version and title of the document, the schemas given
// for mapped types and the XML documentation files to read summaries from.
using System;
using System.Collections.Generic;
using Swashbuckle.Swagger;

namespace Swashbuckle.Application
{
    public class SwaggerDocsConfig
    {
        internal readonly Dictionary<Type, Func<Schema>> MappedTypes = new Dictionary<Type, Func<Schema>>();
        internal readonly List<string> XmlCommentsPaths = new List<string>();
        internal string Version;
        internal string Title;

        public void MapType<T>(Func<Schema> factory)
        {
            MappedTypes[typeof(T)] = factory;
        }

        public void SingleApiVersion(string version, string title)
        {
            Version = version;
            Title = title;
        }

        public void IncludeXmlComments(string filePath)
        {
            XmlCommentsPaths.Add(filePath);
        }
    }
}
