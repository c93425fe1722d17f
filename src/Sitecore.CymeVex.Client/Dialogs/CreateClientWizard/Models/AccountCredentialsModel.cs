/*
 * Carries the encrypted access token and its lifetime from the wizard's token step to client
 * creation.
 */
namespace Sitecore.CymeVex.Client.Dialogs.CreateClientWizard.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;

    [Serializable]
    public class AccountCredentialsModel
    {
        [Required]
        public string EncryptedAccessToken { get; set; }

        [Required]
        public TimeSpan ExpiresIn { get; set; }
    }
}
