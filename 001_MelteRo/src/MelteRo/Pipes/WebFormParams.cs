namespace MelteRo.Pipes
{
    /// <summary>
    /// Parameters to send over to fill in a web form.
    /// </summary>
    public class WebFormParams
    {
        /// <summary>
        /// Name of the button to press on the form to submit the data.
        /// 
        /// If specified the button's value will get added to the request to be safe.
        /// </summary>
        public string SubmitButtonName { get; set; }
        public string FieldName { get; set; }

        /// <summary>
        /// Defaults to true when not set.
        /// </summary>
        public bool IsTagFormField { get; set; } = true;
    }
}
