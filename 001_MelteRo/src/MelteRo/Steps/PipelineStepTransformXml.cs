/*
 * Applies an XSLT stylesheet, loaded from a resource named by Operand, to the previous step's XML.
 * The result is the StringBuilder holding the transformed output. Null or empty input returns
 * false with an error message.
 */
using System.Text;
using System.Xml.Linq;
using System.Xml.Xsl;

namespace MelteRo.Steps
{
    /// <summary>
    /// This pipeline step transforms xml
    /// </summary>
    internal class PipelineStepTransformXml : PipelineStep
    {
        protected override bool Execute(out object stepResult)
        {
            string transformThisXml = (string)Pipeline.LastResult;
            // Checks for empty strings
            if (transformThisXml == null || transformThisXml == string.Empty)
            {
                stepResult = "TransformXml xml input is null or empty";
                Log.Error(stepResult.ToString());
                AddResultDetails((string)stepResult);
                return false;
            }
            XDocument xTransformThisXml = XDocument.Parse(transformThisXml);
            XslCompiledTransform xslTransform = new XslCompiledTransform();

            // Load Xsl
            xslTransform.Load(System.Xml.XmlReader.Create(EapXmlRepository.EapXml.GetResourceStream(this, Operand).InnerStream));
            // Create output destination
            StringBuilder sb = new StringBuilder();
            // The writer appends directly into sb.
            System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(sb);
            // Run transform
            xslTransform.Transform(xTransformThisXml.CreateReader(), writer);
            // Flushing pushes buffered output into sb before it is returned, since the writer is
            // never closed.
            writer.Flush();
            // The result is the StringBuilder itself, so a following step must call ToString to
            // get text.
            stepResult = (object)sb;
            return true;
        }
    }
}
