/*
 * Formats the current Sitecore context as name = value lines. The entity argument is ignored, and
 * the attribute makes the mapper choose this formatter for the Context type or types derived from
 * it.
 */
using System;
using System.Text;

namespace Sitecore.CymeVex.Infrastructure.Logging.Formatters
{
	[FormatterForAttribute(typeof(Context))]
	public class SitecoreContextEntityFormatter : IEntityFormatter
	{
		public string FormatEntity(object entity)
		{
			var stringBuilder = new StringBuilder();

			// Each value is read once up front; a null one prints as "null" instead of throwing.
			var item = Context.Item;
			var database = Context.Database;
			var site = Context.Site;
			var language = Context.Language;
			var device = Context.Device;
			var user = Context.User;

			if (item != null)
			{
				// The path line is written only when a context item exists.
				stringBuilder.Append("Context item ID = " + item.ID + Environment.NewLine);
				stringBuilder.Append("Context item path = " + item.Paths.Path + Environment.NewLine);
			}
			else
			{
				stringBuilder.Append("Context item ID = null" + Environment.NewLine);
			}

			stringBuilder.Append("Context database = " + this.ValueOrNull(database, x => x.Name) + Environment.NewLine);
			stringBuilder.Append("Context site = " + this.ValueOrNull(site, x => x.Name) + Environment.NewLine);
			stringBuilder.Append("Context language = " + this.ValueOrNull(language, x => x.Name) + Environment.NewLine);
			stringBuilder.Append("Context device = " + this.ValueOrNull(device, x => x.Name) + Environment.NewLine);
			// The last line has no trailing newline.
			stringBuilder.Append("Context user = " + this.ValueOrNull(user, x => x.Name));

			return stringBuilder.ToString();
		}

		private string ValueOrNull<T>(T obj, Func<T, string> selector)
		{
			return obj != null ? selector(obj) : "null";
		}
	}
}
