/*
 * Prepares the value of the address book import/export config item. For a set without a clear
 * flag, it runs an internal pipeline seeded with an ImportJob XML built from the requested
 * categories. It then rewrites the value as the pipeline's location result joined with the CSV
 * payload. For a set with a clear flag, it may run a separate clear pipeline and then empties the
 * value. For a get, it only puts the category list into the value. Process returns true on every
 * path.
 */
using System.Text;
using MelteRo.Binding;
using MelteRo.Pipes;
using McoTranslation.Message;

namespace MelteRo.CustomProcessors
{
    public class ImportExportAddressBookEapRequestProcessor : EapProcessor
    {
        public ImportExportAddressBookEapRequestProcessor(DeviceInstance deviceInstance, DeviceAccess deviceAccess, ConfigItemRequest configItemRequest, RequestOptions options)
            : base(deviceInstance, deviceAccess, configItemRequest, options)
        {
            this.ConfigItemRequest = configItemRequest;
        }

        public override bool Process(string mcoName)
        {
            if (this.ConfigItemRequest.XFormType == RequestOperationType.Set)
            {
                object importExportClear;
                this.ConfigItemRequest.ConfigItem.Parameters.TryGetValue("ImportExportClear", out importExportClear);
                // A missing ImportExportClear parameter means an import; any value present
                // switches to the clear branch below.
                if (importExportClear == null)
                {
                    var reqOptions = new RequestOptions(this.Options);
                    var ipLocationPipelineTask = PipelineFactory.Instance.BuildInternalPipeline("GetImportAddressBookLocation", this.DeviceAccess, reqOptions);

                    //Transform ImportExport Categories to needed Context XML structure
                    object phxExportCategories;
                    this.ConfigItemRequest.ConfigItem.Parameters.TryGetValue("ImportExportCategories", out phxExportCategories);
                    StringBuilder phxCategories = new StringBuilder();
                    if (phxExportCategories != null)
                    {
                        string exportCategoriesString = phxExportCategories as string;
                        // Categories are inserted exactly as split, so "a,b" becomes two Category
                        // elements holding a and b, and any spaces around items are kept.
                        foreach (var item in exportCategoriesString.Split(','))
                        {
                            phxCategories.Append(string.Format("<imex:Category>{0}</imex:Category>", item));
                        }
                    }

                    // LastResult is set before Execute so the pipeline starts from this XML. With
                    // no categories, the job falls back to the single category deviceUserAccounts.
                    ipLocationPipelineTask.LastResult = string.Format(@"<?xml version='1.0' encoding='UTF-8'?>
                    <imex:ImportJob xmlns:imex='http://www.hp.com/schemas/imaging/con/ledm/importexport/2014/09/22' xmlns:dd='http://www.hp.com/schemas/imaging/con/dictionaries/1.0/' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:schemaLocation='http://www.hp.com/schemas/imaging/con/ledm/importexport/2014/09/22 ../schemas/ImportExport.xsd'>
                             <imex:Categories>{0}</imex:Categories>        
                    </imex:ImportJob>", phxCategories.ToString() == string.Empty ? string.Format("<imex:Category>{0}</imex:Category>", "deviceUserAccounts") : phxCategories.ToString());

                    // Example: a pipeline result L and a value holding a\r\nb as literal text give
                    // Location:L|CSV:a, then a real CRLF, then b.
                    this.ConfigItemRequest.Value = "Location:" + (string)ipLocationPipelineTask.Execute() + "|CSV:" + NormalizeInput(this.ConfigItemRequest.Value.ToString());
                }
                else
                {
                    // Only a clear flag containing deviceUserAccounts (a case-sensitive substring
                    // match) triggers the clear pipeline; the value is emptied whatever the flag
                    // holds.
                    if (((string)importExportClear).Contains("deviceUserAccounts"))
                    {
                        var reqOptions = new RequestOptions(this.Options);
                        var adminSetPipelineTask = PipelineFactory.Instance.BuildInternalPipeline("ClearDeviceUserAccounts", this.DeviceAccess, reqOptions);
                        adminSetPipelineTask.LastResult = "deviceUserAccounts";
                        adminSetPipelineTask.Execute();
                    }

                    this.ConfigItemRequest.Value = string.Empty;
                }
            }
            else
            {
                object phxExportCategories;
                this.ConfigItemRequest.ConfigItem.Parameters.TryGetValue("ImportExportCategories", out phxExportCategories);
                if (phxExportCategories != null)
                {
                    this.ConfigItemRequest.Value = (string)phxExportCategories;
                }
                else
                {
                    // With no categories requested, a get reports deviceUserAccounts, the same
                    // default the import job uses.
                    this.ConfigItemRequest.Value = "deviceUserAccounts";
                }
            }

            return true;
        }

        /// <summary>
        /// Turns each four-character text sequence of backslash, r, backslash, n into a real CRLF,
        /// so escaped line breaks in the CSV become actual line breaks.
        /// </summary>
        private string NormalizeInput(string value)
        {
            return value.Replace("\\r\\n", "\r\n");
        }
    }
}
