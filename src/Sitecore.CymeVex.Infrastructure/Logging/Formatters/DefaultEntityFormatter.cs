/*
 * Fallback formatter that writes an entity as indented JSON, with enums written as their names.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Sitecore.Diagnostics;
using Sitecore.CymeVex.Infrastructure.Extensions;

namespace Sitecore.CymeVex.Infrastructure.Logging.Formatters
{
	public class DefaultEntityFormatter : IEntityFormatter
	{
		public string FormatEntity(object entity)
		{
			if (entity == null)
			{
				return "null";
			}

			// Both asserts throw, one for a Type object and one for a class not marked
			// [Serializable]; null has already returned "null".
			Assert.ArgumentCondition(!(entity is Type), "entity", "Could not serialize a Type. Only objects are allowed to be serialized.");
			Assert.ArgumentCondition(entity.GetType().IsDefined(typeof(SerializableAttribute), false), "entity", "The type of the entity should have [Serializable] attribute.");

            // DateTime passes the asserts and is written through the ToUtcString extension instead
            // of JSON.
            if (entity is DateTime)
            {
                return ((DateTime)entity).ToUtcString();
            }

			return JsonConvert.SerializeObject(entity, Formatting.Indented, new StringEnumConverter());
		}
	}
}
