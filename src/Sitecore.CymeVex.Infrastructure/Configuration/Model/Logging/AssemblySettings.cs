/*
 * Names one assembly to scan for formatters; IsEmpty is true only for the shared Empty instance,
 * compared by reference.
 */
using System;

namespace Sitecore.CymeVex.Infrastructure.Configuration.Model.Logging
{
	[Serializable]
	public class AssemblySettings
	{
		public static readonly AssemblySettings Empty = new AssemblySettings();

		public bool IsEmpty
		{
			get
			{
				return ReferenceEquals(this, Empty);
			}
		}

		public string Name { get; set; }
	}
}
