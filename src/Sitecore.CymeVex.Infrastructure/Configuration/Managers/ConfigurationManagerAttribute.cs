/*
 * Names the manager type ConfigurationFactory instantiates to load the marked configuration class.
 */
using System;

namespace Sitecore.CymeVex.Infrastructure.Configuration.Managers
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ConfigurationManagerAttribute : Attribute
	{
		public Type ManagerType { get; set; }
	}
}
