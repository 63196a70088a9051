// Stands in for the BelveNex host: a console task runner that loads the plug-ins beside it, reads
// a task file and runs each step through its activity, as the host does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using BelveNex.Plugins;
using BelveNex.Plugins.Aml;
using BelveNex.Plugins.Attributes;
using BelveNex.Plugins.Types;

namespace BelveNex.Host
{
    public class TaskRunner
    {
        private readonly List<PluginInfo> plugins = new List<PluginInfo>();
        private readonly List<ActionInfo> actions = new List<ActionInfo>();
        private readonly List<Type> objectTypes = new List<Type>();
        private readonly TextWriter output;

        public TaskRunner(IEnumerable<Assembly> pluginAssemblies, TextWriter output)
        {
            this.output = output;
            foreach (Type type in pluginAssemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract))
            {
                if (typeof(PluginInfo).IsAssignableFrom(type))
                    plugins.Add((PluginInfo)Activator.CreateInstance(type));
                else if (typeof(ActionInfo).IsAssignableFrom(type))
                    actions.Add((ActionInfo)Activator.CreateInstance(type));
                else if (type.IsDefined(typeof(SerializableClass), false))
                    objectTypes.Add(type);
            }
            Context = new TaskContext();
        }

        public TaskContext Context { get; private set; }

        public static int Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var assemblies = Directory.GetFiles(folder, "BelveNex.Plugins.*.dll").Select(Assembly.LoadFrom);
            TaskRunner runner = new TaskRunner(assemblies, Console.Out);
            if (args.Length == 1 && args[0] == "--list")
            {
                runner.List();
                return 0;
            }
            if (args.Length == 2 && args[0] == "--encrypt")
            {
                runner.Encrypt(args[1]);
                return 0;
            }
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: BelveNex.Host.exe (--list | --encrypt TEXT | TASKFILE)");
                return 2;
            }
            return runner.Run(args[0]);
        }

        /// <summary>
        /// Prints each plug-in's group, its actions' titles, their activities and their errors.
        /// </summary>
        public void List()
        {
            foreach (PluginInfo plugin in plugins)
                output.WriteLine("Group: {0}", plugin.Group);
            foreach (ActionInfo action in actions)
            {
                ActionMetadata metadata = action.GetType().GetCustomAttribute<ActionMetadata>();
                output.WriteLine("Action: {0} ({1})", Resource(metadata.ResourceClass, metadata.TitleResource), action.GetType().GetCustomAttribute<ActionAttribute>().Tag);
                foreach (Type activity in action.ActivityOrder)
                {
                    ActivityMetadata activityMetadata = activity.GetCustomAttribute<ActivityMetadata>();
                    output.WriteLine("  {0} ({1})", Resource(activityMetadata.ResourceClass, activityMetadata.LabelResource), activity.GetCustomAttribute<ActivityAttribute>().Id);
                }
                List<BelveNexException> exceptions = new List<BelveNexException>();
                action.DeclareExceptions(exceptions);
                output.WriteLine("Errors:");
                foreach (BelveNexException exception in exceptions)
                    output.WriteLine("  {0} {1}", exception.Code, exception.Message);
            }
        }

        /// <summary>
        /// Prints the text as each action's steps keep a secret, such as a step's PASSWORD; one
        /// line an action.
        /// </summary>
        public void Encrypt(string text)
        {
            foreach (ActionInfo action in actions)
            {
                Context.Info.Action = action;
                output.WriteLine(Context.Encrypt(text));
            }
        }

        /// <summary>
        /// Runs the task's steps in order, then prints the variables and datasets they left;
        /// relative paths are taken from the task file's folder. Returns 1 at the first step that
        /// fails.
        /// </summary>
        public int Run(string taskFile)
        {
            XDocument task = XDocument.Load(taskFile);
            string previousFolder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Path.GetDirectoryName(Path.GetFullPath(taskFile));
            int number = 0;
            try
            {
                foreach (XElement step in task.Root.Elements())
                {
                    number++;
                    RunStep(number, step);
                }
            }
            catch (BelveNexException ex)
            {
                output.WriteLine("Step {0} failed: {1} {2}", number, ex.Code, ex.Message);
                return 1;
            }
            finally
            {
                Environment.CurrentDirectory = previousFolder;
            }
            output.WriteLine("Variables:");
            foreach (var variable in Context.Variables)
                output.WriteLine("  {0} = {1}", variable.Key, variable.Value);
            output.WriteLine("Datasets:");
            foreach (var dataset in Context.Datasets)
            {
                output.WriteLine("  {0}: {1}", dataset.Key, string.Join(" | ", dataset.Value.Columns));
                foreach (string[] row in dataset.Value.Rows)
                    output.WriteLine("    {0}", string.Join(" | ", row));
            }
            return 0;
        }

        private void RunStep(int number, XElement step)
        {
            ActionInfo action;
            Type activityType = FindActivity(step, out action);
            AmlParam p = AmlReader.ReadStep(step, action.GetType().GetCustomAttributes<ParameterMap>(), objectTypes);
            ActivityInfo activity = (ActivityInfo)Activator.CreateInstance(activityType);
            GenericBinder binder = (GenericBinder)Activator.CreateInstance(activityType.GetCustomAttribute<ActivityAttribute>().BinderType);
            Context.Info.Action = action;
            binder.Load(p, Context);
            StringBuilder description = new StringBuilder();
            activity.DescribeStep(new DescribeStepArgs { Binder = binder, Builder = description, Parameters = p });
            output.WriteLine("{0}. {1}", number, description);
            activity.Execute(new ExecuteArgs { Binder = binder, Parameters = p, Context = Context });
        }

        /// <summary>
        /// A step is the action's tag with ACTIVITY naming the activity (the action's default
        /// activity when absent), or an activity's legacy tag.
        /// </summary>
        private Type FindActivity(XElement step, out ActionInfo owner)
        {
            string tag = step.Name.LocalName;
            foreach (ActionInfo action in actions)
            {
                owner = action;
                ActionAttribute attribute = action.GetType().GetCustomAttribute<ActionAttribute>();
                XAttribute id = step.Attributes().FirstOrDefault(a => a.Name.LocalName.Equals("ACTIVITY", StringComparison.OrdinalIgnoreCase));
                foreach (Type activity in action.ActivityOrder)
                {
                    if (tag.Equals(attribute.Tag, StringComparison.OrdinalIgnoreCase)
                        && (id == null ? activity == attribute.DefaultActivity : activity.GetCustomAttribute<ActivityAttribute>().Id == id.Value))
                        return activity;
                    if (activity.GetCustomAttributes<LegacyActivity>().Any(l => tag.Equals(l.ActionTag, StringComparison.OrdinalIgnoreCase)))
                        return activity;
                }
            }
            throw new ActionNotSupportedException();
        }

        private static string Resource(Type resourceClass, string name)
        {
            return (string)resourceClass.GetProperty(name, BindingFlags.Public | BindingFlags.Static).GetValue(null);
        }
    }

    /// <summary>
    /// The task's shared state that steps reach through IContext.
    /// </summary>
    public class TaskContext : IContext
    {
        public TaskContext()
        {
            Info = new ContextInfo();
        }

        public ContextInfo Info { get; private set; }

        public Dictionary<string, object> Sessions { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Variables { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, DataSet> Datasets { get; } = new Dictionary<string, DataSet>(StringComparer.OrdinalIgnoreCase);

        public void AddSession(string name, object session)
        {
            if (Sessions.ContainsKey(name))
                throw new SessionInUseException();
            Sessions.Add(name, session);
        }

        public object GetSession(string name)
        {
            object session;
            if (!Sessions.TryGetValue(name, out session))
                throw new SessionNotFoundException();
            return session;
        }

        public void RemoveSession(string name)
        {
            if (!Sessions.Remove(name))
                throw new SessionNotFoundException();
        }

        public void SetVariable(string name, string value)
        {
            Variables[name] = value;
        }

        public void SetDataset(string name, DataSet dataset)
        {
            Datasets[name] = dataset;
        }

        public DataSet GetDataset(string name)
        {
            DataSet dataset;
            return Datasets.TryGetValue(name, out dataset) ? dataset : null;
        }

        /// <summary>
        /// AES with a key derived from the action's passphrase; the random IV leads the text.
        /// </summary>
        public string Encrypt(string text)
        {
            using (Aes aes = CreateAes())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
            }
        }

        /// <summary>
        /// An empty text, as a binder stores when encrypting failed, decrypts to empty.
        /// </summary>
        public string Decrypt(string text)
        {
            if (text.Length == 0)
                return text;
            byte[] data = Convert.FromBase64String(text);
            using (Aes aes = CreateAes())
            {
                aes.IV = data.Take(16).ToArray();
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16));
            }
        }

        private Aes CreateAes()
        {
            Aes aes = Aes.Create();
            byte[] salt = Encoding.UTF8.GetBytes(Info.Action.GetType().FullName);
            using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(Info.Action.CryptPassphrase, salt, 1000))
                aes.Key = key.GetBytes(32);
            return aes;
        }
    }
}
