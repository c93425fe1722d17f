/*
 * Maps service interfaces to node paths under cymeVex in Sitecore configuration.
 * FactoryExtensions.Get<T> uses these paths to ask the Sitecore factory for the configured
 * implementation of an interface. The dictionary is wrapped read-only, so the set of resolvable
 * interfaces is fixed once the class is initialized. An interface missing here makes Get<T> throw
 * ArgumentException before the factory is called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using KomfoSharp;
using KomfoSharp.Configuration.Providers;
using KomfoSharp.Provider;
using Sitecore.CymeVex.Domain;
using Sitecore.CymeVex.Domain.Repositories;
using Sitecore.CymeVex.Infrastructure.Scalability;
using Sitecore.CymeVex.Infrastructure.Security.Cryptography;
using Sitecore.Social.Connector.Providers;

namespace Sitecore.CymeVex.Infrastructure.Configuration
{
	public static class ConfigurationMappings
	{
		/// <summary>
		/// Each key may appear once; a duplicate in this initializer would make Dictionary.Add
		/// throw while the static field is initialized, breaking every use of the class.
		/// </summary>
		public static readonly IDictionary<Type, string> Mappings = new ReadOnlyDictionary<Type, string>(
			new Dictionary<Type, string>
			{
                {typeof(IEnvironmentSetup), "cymeVex/managers/environmentSetup"},
                {typeof(ICryptoService), "cymeVex/managers/cryptoService"},

				{typeof(IKomfoClientManager), "cymeVex/managers/komfoClientManager"},
				{typeof(IKomfoClientRepository), "cymeVex/repositories/komfoClientRepository"},

				{typeof(ICustomAudienceManager), "cymeVex/managers/customAudienceManager"},
				{typeof(ICustomAudienceRepository), "cymeVex/repositories/customAudienceRepository"},
				{typeof(ICustomAudienceEntryRepository), "cymeVex/repositories/customAudienceEntryRepository"},
				{typeof(ICustomAudienceBatchRepository), "cymeVex/repositories/customAudienceBatchRepository"},

				{typeof(IKomfoSessions), "cymeVex/managers/komfoSessions"},
				{typeof(IKomfoProvider), "cymeVex/managers/komfoProvider"},
			    {typeof(IConfigurationProvider), "cymeVex/managers/komfoSharpConfigurationProvider"},
			    {typeof(ISocialProfileIdentityDataProvider), "cymeVex/managers/socialProfileIdentityDataProvider"}
			});
	}
}
