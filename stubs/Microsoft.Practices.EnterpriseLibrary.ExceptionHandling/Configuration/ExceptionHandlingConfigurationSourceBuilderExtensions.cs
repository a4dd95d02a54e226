// Stand-in for Enterprise Library's ConfigureExceptionHandling extension of ConfigurationSourceBuilder.
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public static class ExceptionHandlingConfigurationSourceBuilderExtensions
    {
        public static ExceptionHandlingConfigurationBuilder ConfigureExceptionHandling(this ConfigurationSourceBuilder builder)
        {
            var settings = builder.Get(ExceptionHandlingSettings.SectionName) as ExceptionHandlingSettings;
            if (settings == null)
            {
                settings = new ExceptionHandlingSettings();
                builder.AddSection(ExceptionHandlingSettings.SectionName, settings);
            }

            return new ExceptionHandlingConfigurationBuilder(settings);
        }
    }
}
