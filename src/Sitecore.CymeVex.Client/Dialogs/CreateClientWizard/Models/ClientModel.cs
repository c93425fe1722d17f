/*
 * Full payload the create-client wizard posts to Index: client name, application credentials,
 * throttling rate in calls per minute and the encrypted account token from the token step.
 */
namespace Sitecore.CymeVex.Client.Dialogs.CreateClientWizard.Models
{
    using System;
    using System.ComponentModel.DataAnnotations;

    [Serializable]
    public class ClientModel
    {
        /// <summary>
        /// The nested models are created up front so that a new instance never starts with null
        /// credential objects.
        /// </summary>
        public ClientModel()
        {
            this.ApplicationCredentials = new ApplicationCredentialsModel();
            this.AccountCredentials = new AccountCredentialsModel();
        }

        [Required]
        public string Name { get; set; }

        [Required]
        public ApplicationCredentialsModel ApplicationCredentials { get; set; }

        [Required]
        public int CallsPerMinute { get; set; }

        [Required]
        public AccountCredentialsModel AccountCredentials { get; set; }
    }
}
