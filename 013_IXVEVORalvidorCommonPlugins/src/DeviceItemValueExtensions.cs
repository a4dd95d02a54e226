/*
 * Turns a DeviceItemValue's string into a typed object based on its ValueType. It returns null
 * when the text does not parse or the type is not handled.
 */
namespace IXVEVO.Ralvidor.Common.Plugins
{
    using IXVEVO.Ralvidor.Common.Utility;

    public static class DeviceItemValueExtensions
    {
        public static object GetObjectForValueType(this DeviceItemValue deviceItemValue)
        {
            Guard.ArgumentNotNull(deviceItemValue, "value");

            var valueType = deviceItemValue.ValueType;

            switch (valueType)
            {
                // bool.TryParse accepts only true or false, ignoring case and surrounding
                // whitespace. So "1" or "yes" gives null.
                case DeviceItemValueType.Bool:
                    bool boolValue;

                    if (bool.TryParse(deviceItemValue.Value, out boolValue))
                    {
                        return boolValue;
                    }

                    return null;

                // Parses with the current culture and integer number style, and the result is
                // boxed. A value like "12.5" or a null string gives null.
                case DeviceItemValueType.Int:
                    int intValue;

                    if (int.TryParse(deviceItemValue.Value, out intValue))
                    {
                        return intValue;
                    }

                    return null;

                case DeviceItemValueType.String:
                    return deviceItemValue.Value;
            }

            // Any ValueType other than Bool, Int or String ends up here and returns null.
            return null;
        }
    }
}
