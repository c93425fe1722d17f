namespace Sitecore.CymeVex.Infrastructure.Security
{
    /// <summary>
    /// Represents utility for working with security roles names
    /// </summary>
    public static class SecurityRoleNames
    {
        /// <summary>
        /// The role representing CymeVex users
        /// </summary>
        public const string CymeVexEditors = @"sitecore\CymeVex Editors";
    }
}
