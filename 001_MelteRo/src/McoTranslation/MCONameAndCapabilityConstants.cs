namespace McoTranslation
{
    /// <summary>
    /// Names of the sign-in method MCOs that the sign-in processors build and look up.
    /// </summary>
    public static class MCONameAndCapabilityConstants
    {
        public const string AssignRolesToUser = "AssignRolesToUser";

        public const string DeleteSignInMethod = "DeleteSignInMethod";

        public const string LDAPUserMappingsForSingleUser = "LDAPUserMappingsForSingleUser";

        public const string SignInMethodLDAPDefaultRole = "SignInMethodLDAPDefaultRole";

        public const string SignInMethodWindowsDefaultRole = "SignInMethodWindowsDefaultRole";

        public const string WindowsUserMappingsForGroupRole = "WindowsUserMappingsForGroupRole";

        public const string WindowsUserMappingsForSingleUser = "WindowsUserMappingsForSingleUser";
    }
}
