// Stands in for the BelveNex host's plug-in SDK: the base classes a plug-in derives from.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using BelveNex.Plugins.Attributes;
using BelveNex.Plugins.Types;

namespace BelveNex.Plugins
{
    /// <summary>
    /// One per plug-in assembly; names the group its actions are listed under.
    /// </summary>
    public abstract class PluginInfo
    {
        public abstract string Group { get; }
    }

    /// <summary>
    /// An action: a family of activities that share a task tag, their errors and their sessions.
    /// </summary>
    public abstract class ActionInfo
    {
        /// <summary>
        /// The parameter that holds a step's session name.
        /// </summary>
        public const string SessionKey = "SESSION";

        /// <summary>
        /// The passphrase the context encrypts this action's secrets with.
        /// </summary>
        public abstract string CryptPassphrase { get; }

        public virtual string DefaultSessionName
        {
            get { return "Session1"; }
        }

        /// <summary>
        /// Adds the errors the action can raise; the host lists them with their codes.
        /// </summary>
        public virtual void DeclareExceptions(IList<BelveNexException> exceptions)
        {
        }

        /// <summary>
        /// The action's activities in the order they are listed; by default as declared.
        /// </summary>
        protected virtual Type[] GetActivityOrder()
        {
            return GetType().Assembly.GetTypes()
                .Where(t => t.GetCustomAttributes<ActivityAttribute>().Any(a => a.BelongsTo == GetType()))
                .ToArray();
        }

        internal Type[] ActivityOrder
        {
            get { return GetActivityOrder(); }
        }

        public bool HasSession(AmlParam p)
        {
            return p.Has(SessionKey);
        }

        public string GetSessionName(AmlParam p)
        {
            return p.GetString(SessionKey);
        }

        public void SetSessionName(AmlParam p, string name)
        {
            p.Set(SessionKey, name);
        }
    }

    /// <summary>
    /// One step kind of an action.
    /// </summary>
    public abstract class ActivityInfo
    {
        public virtual void DescribeStep(DescribeStepArgs args)
        {
            args.Builder.Append(GetStepDescription(args.Parameters));
        }

        public virtual string GetStepDescription(AmlParam p)
        {
            return string.Empty;
        }

        /// <summary>
        /// Runs the step; an activity that does not override it can't be run.
        /// </summary>
        public virtual void Execute(ExecuteArgs args)
        {
            throw new ActionNotSupportedException();
        }

        protected string GetSessionName(AmlParam p)
        {
            return p.GetString(ActionInfo.SessionKey);
        }
    }

    public class DescribeStepArgs
    {
        public GenericBinder Binder { get; set; }
        public StringBuilder Builder { get; set; }
        public AmlParam Parameters { get; set; }
    }

    public class ExecuteArgs
    {
        public GenericBinder Binder { get; set; }
        public AmlParam Parameters { get; set; }
        public IContext Context { get; set; }
    }

    /// <summary>
    /// Holds a step's settings while the host edits or runs it.
    /// </summary>
    public class GenericBinder : INotifyPropertyChanged
    {
        private string _SessionName;

        public event PropertyChangedEventHandler PropertyChanged;

        public string SessionName
        {
            get { return _SessionName; }
            set { _SessionName = value; RaisePropertyChanged("SessionName"); }
        }

        public virtual void Load(AmlParam p, IContext context)
        {
            SessionName = context.Info.Action.GetSessionName(p);
        }

        public virtual void Save(AmlParam p, IContext context)
        {
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class ContextInfo
    {
        public ActionInfo Action { get; set; }
    }

    /// <summary>
    /// What the host gives a step: the action it belongs to and the task's shared state.
    /// </summary>
    public interface IContext
    {
        ContextInfo Info { get; }

        string Encrypt(string text);

        string Decrypt(string text);

        /// <summary>
        /// Keeps an open session under its name; a name already taken throws SessionInUseException.
        /// </summary>
        void AddSession(string name, object session);

        /// <summary>
        /// A name that is not open throws SessionNotFoundException.
        /// </summary>
        object GetSession(string name);

        void RemoveSession(string name);

        void SetVariable(string name, string value);

        void SetDataset(string name, DataSet dataset);

        /// <summary>
        /// Null when the task has no dataset of that name.
        /// </summary>
        DataSet GetDataset(string name);
    }
}
