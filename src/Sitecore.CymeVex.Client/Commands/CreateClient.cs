/*
 * Sitecore shell command that opens the create-client wizard in a modal dialog and, after it
 * closes, reloads the item that was selected when the command ran. Execute stores the selected
 * item's ID in the parameters given to ClientPage.Start, which then calls Run twice. The first
 * call shows the dialog and waits. The postback call sends load and refresh-children messages for
 * that ID.
 */
namespace Sitecore.CymeVex.Client.Commands
{
  using global::Sitecore.Shell.Framework.Commands;
  using global::Sitecore.Web.UI.Sheer;
  using global::Sitecore.Web;
  using global::Sitecore.Data;
  using global::Sitecore.Data.Items;
  using System;
  using System.Collections.Specialized;
  using System.Linq;
  using System.Globalization;

  [Serializable]
  public class CreateClient : Command
  {
    public const string WizardUrl = "/sitecore/client/Applications/CymeVex/Dialogs/CreateClientWizard";
    private const string SelectedItemIdKey = "SelectedItemId";

    public override void Execute(CommandContext context)
    {
      NameValueCollection parameters = new NameValueCollection();
      // Only a non-null first item adds an ID; without one, the postback branch of Run sends no
      // messages.
      Item selectedKomfoFolderItem = context.Items[0];
      if (selectedKomfoFolderItem != null)
      {
        parameters.Add(SelectedItemIdKey, selectedKomfoFolderItem.ID.ToString());
      }

      Context.ClientPage.Start(this, "Run", parameters);
    }

    protected void Run(ClientPipelineArgs args)
    {
      if (!args.IsPostBack)
      {
        ModalDialogOptions options = new ModalDialogOptions(WizardUrl)
        {
          Width = "1000",
          Height = "600",
          Response = true,
          ForceDialogSize = true,
          Maximizable = false
        };

        SheerResponse.ShowModalDialog(options);

        // Suspends the pipeline until the dialog returns; Run is entered again with IsPostBack
        // true, still holding the parameters set in Execute.
        args.WaitForPostBack();
      }
      else
      {
        // Both checks are needed because no ID was stored when Execute found no selected item.
        if (args.Parameters.HasKeys() && args.Parameters.AllKeys.Contains(SelectedItemIdKey))
        {
          Context.ClientPage.SendMessage(this, string.Format(CultureInfo.InvariantCulture, "item:load(id={0})", args.Parameters[SelectedItemIdKey]));
          Context.ClientPage.SendMessage(this, string.Format(CultureInfo.InvariantCulture, "item:refreshchildren(id={0})", args.Parameters[SelectedItemIdKey]));
        }
      }
    }
  }
}
