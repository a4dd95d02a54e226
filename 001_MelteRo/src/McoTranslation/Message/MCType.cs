/*
 * Device kinds: Printer (0, the default), MultiFunction or Scanner.
 */
namespace McoTranslation.Message
{
    public enum MCType
    {
        Printer,
        MultiFunction,
        Scanner
    }
}
