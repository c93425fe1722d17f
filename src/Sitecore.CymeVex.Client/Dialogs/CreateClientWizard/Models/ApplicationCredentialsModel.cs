/*
 * Holds the application id and secret that the wizard posts to obtain a token and create a client.
 */
namespace Sitecore.CymeVex.Client.Dialogs.CreateClientWizard.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;

    [Serializable]
    public class ApplicationCredentialsModel
    {
        [Required]
        public string ApplicationId { get; set; }

        [Required]
        public string ApplicationSecret { get; set; }
    }
}
