// Stand-in for Sitecore CMS (Sitecore.Kernel): injectable abstractions over the static APIs.
using Sitecore.Configuration;
using Sitecore.Data;
using Sitecore.Globalization;
using Sitecore.Pipelines;

namespace Sitecore.Abstractions
{
    public interface IFactory
    {
        object CreateObject(string configPath, bool assert);

        object CreateObject(string configPath);

        Database GetDatabase(string name);
    }

    public class FactoryWrapper : IFactory
    {
        public object CreateObject(string configPath, bool assert)
        {
            return Factory.CreateObject(configPath, assert);
        }

        public object CreateObject(string configPath)
        {
            return Factory.CreateObject(configPath, true);
        }

        public Database GetDatabase(string name)
        {
            return Database.GetDatabase(name);
        }
    }

    public interface ISettings
    {
        string GetSetting(string name);
    }

    public class SettingsWrapper : ISettings
    {
        public string GetSetting(string name)
        {
            return Settings.GetSetting(name);
        }
    }

    public interface ITranslate
    {
        string Text(string key);

        string TextByLanguage(string key, Language language);
    }

    public class TranslateWrapper : ITranslate
    {
        public string Text(string key)
        {
            return Translate.Text(key);
        }

        public string TextByLanguage(string key, Language language)
        {
            return Translate.TextByLanguage(key, language);
        }
    }

    public interface ICorePipeline
    {
        void Run(string pipelineName, PipelineArgs args, string pipelineGroup, bool failIfNotExists);
    }

    public class CorePipelineWrapper : ICorePipeline
    {
        public void Run(string pipelineName, PipelineArgs args, string pipelineGroup, bool failIfNotExists)
        {
            CorePipeline.Run(pipelineName, args, pipelineGroup, failIfNotExists);
        }
    }

    public interface IEvent
    {
        void RaiseEvent(string eventName, params object[] parameters);
    }

    public class EventWrapper : IEvent
    {
        public void RaiseEvent(string eventName, params object[] parameters)
        {
            Sitecore.Events.Event.RaiseEvent(eventName, parameters);
        }
    }
}
