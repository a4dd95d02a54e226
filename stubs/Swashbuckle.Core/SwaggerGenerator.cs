// Stand-in for Swashbuckle.Core's SwaggerGenerator: builds the Swagger 2.0 document from Web API's ApiExplorer
// (each route's path, method and parameters), with the summaries of the XML documentation files and the
// schemas given for mapped types; other types are named by their primitive type, or "object".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Description;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Swashbuckle.Application;

namespace Swashbuckle.Swagger
{
    internal class SwaggerGenerator
    {
        private static readonly Dictionary<Type, string[]> Primitives = new Dictionary<Type, string[]>
        {
            [typeof(int)] = new[] { "integer", "int32" }, [typeof(long)] = new[] { "integer", "int64" },
            [typeof(bool)] = new[] { "boolean", null }, [typeof(string)] = new[] { "string", null },
            [typeof(Guid)] = new[] { "string", "uuid" }, [typeof(DateTime)] = new[] { "string", "date-time" }
        };

        private readonly SwaggerDocsConfig config;

        public SwaggerGenerator(SwaggerDocsConfig config)
        {
            this.config = config;
        }

        /// <summary>The document of that version, or null for a version the configuration does not hold.</summary>
        public JObject GetSwagger(HttpRequestMessage request, string apiVersion)
        {
            if (apiVersion != config.Version)
            {
                return null;
            }

            var httpConfig = request.GetConfiguration();
            var members = config.XmlCommentsPaths.SelectMany(p => XDocument.Load(p).Descendants("member"))
                .GroupBy(m => (string)m.Attribute("name")).ToDictionary(g => g.Key, g => g.First());
            var paths = new JObject();
            foreach (var api in httpConfig.Services.GetApiExplorer().ApiDescriptions.OrderBy(a => a.RelativePath))
            {
                var path = "/" + api.RelativePath.Split('?')[0];
                if (!(paths[path] is JObject item))
                {
                    paths[path] = item = new JObject();
                }

                item[api.HttpMethod.Method.ToLowerInvariant()] = Operation(api, path, members);
            }

            return new JObject
            {
                ["swagger"] = "2.0",
                ["info"] = new JObject { ["version"] = config.Version, ["title"] = config.Title },
                ["host"] = request.RequestUri.Authority,
                ["basePath"] = httpConfig.VirtualPathRoot,
                ["schemes"] = new JArray(request.RequestUri.Scheme),
                ["paths"] = paths
            };
        }

        private JObject Operation(ApiDescription api, string path, Dictionary<string, XElement> members)
        {
            var method = (api.ActionDescriptor as ReflectedHttpActionDescriptor)?.MethodInfo;
            XElement member = null;
            if (method != null)
            {
                members.TryGetValue(MemberName(method), out member);
            }

            var controller = api.ActionDescriptor.ControllerDescriptor.ControllerName;
            var operation = new JObject { ["tags"] = new JArray(controller), ["operationId"] = controller + "_" + api.ActionDescriptor.ActionName };
            var summary = Text(member?.Element("summary"));
            if (summary != null)
            {
                operation["summary"] = summary;
            }

            var parameters = new JArray();
            foreach (var p in api.ParameterDescriptions)
            {
                var type = p.ParameterDescriptor?.ParameterType ?? typeof(string);
                var location = p.Source == ApiParameterSource.FromBody ? "body" : path.Contains("{" + p.Name + "}") ? "path" : "query";
                var parameter = new JObject { ["name"] = p.Name, ["in"] = location };
                var description = Text(member?.Elements("param").FirstOrDefault(e => (string)e.Attribute("name") == p.Name));
                if (description != null)
                {
                    parameter["description"] = description;
                }

                parameter["required"] = location != "query" || !(p.ParameterDescriptor?.IsOptional ?? false);
                if (location == "body")
                {
                    parameter["schema"] = SchemaFor(type);
                }
                else
                {
                    parameter.Merge(SchemaFor(type));
                }

                parameters.Add(parameter);
            }

            operation["parameters"] = parameters;
            var responseType = api.ResponseDescription.ResponseType ?? api.ResponseDescription.DeclaredType;
            var responses = new JObject { ["200"] = new JObject { ["description"] = "OK" } };
            if (responseType != null && config.MappedTypes.ContainsKey(responseType))
            {
                responses["200"]["schema"] = SchemaFor(responseType);
            }

            operation["responses"] = responses;
            return operation;
        }

        private JObject SchemaFor(Type type)
        {
            if (config.MappedTypes.TryGetValue(type, out var factory))
            {
                var mapped = factory();
                return Schema(mapped.type, mapped.format);
            }

            type = Nullable.GetUnderlyingType(type) ?? type;
            return Primitives.TryGetValue(type, out var primitive) ? Schema(primitive[0], primitive[1]) : Schema("object", null);
        }

        private static JObject Schema(string type, string format)
        {
            var schema = new JObject();
            if (type != null)
            {
                schema["type"] = type;
            }

            if (format != null)
            {
                schema["format"] = format;
            }

            return schema;
        }

        /// <summary>The member name the compiler writes into the XML documentation file for that method.</summary>
        private static string MemberName(MethodInfo method)
        {
            var parameters = method.GetParameters().Select(p => XmlTypeName(p.ParameterType)).ToArray();
            return "M:" + method.DeclaringType.FullName.Replace('+', '.') + "." + method.Name
                + (parameters.Length > 0 ? "(" + string.Join(",", parameters) + ")" : "");
        }

        private static string XmlTypeName(Type type)
        {
            if (type.IsByRef)
            {
                return XmlTypeName(type.GetElementType()) + "@";
            }

            if (type.IsArray)
            {
                return XmlTypeName(type.GetElementType()) + "[]";
            }

            if (!type.IsGenericType)
            {
                return type.FullName.Replace('+', '.');
            }

            var definition = type.GetGenericTypeDefinition().FullName;
            return definition.Substring(0, definition.IndexOf('`')).Replace('+', '.')
                + "{" + string.Join(",", type.GetGenericArguments().Select(XmlTypeName)) + "}";
        }

        /// <summary>The text of a documentation element on one line; a cref or paramref gives its name.</summary>
        private static string Text(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            var text = string.Concat(element.Nodes().Select(n => n is XElement e
                ? e.Attribute("cref") != null ? Regex.Replace((string)e.Attribute("cref"), @"^\w:(\w+\.)*", "") : (string)e.Attribute("name") ?? e.Value
                : (n as XText)?.Value));
            return Regex.Replace(text, @"\s+", " ").Trim();
        }
    }
}
