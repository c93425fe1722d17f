/*
 * Base for cached configuration objects; IsEmpty lets callers tell a placeholder from loaded data.
 */
using System;

namespace Sitecore.CymeVex.Infrastructure.Configuration.Model
{
	[Serializable]
	public abstract class ConfigurationData
	{
		public abstract bool IsEmpty { get; }
	}
}
