using System;
using System.IO;
using BelveNex.Host;
using BelveNex.Plugins.Xml;
using Xunit;

// The runner takes relative paths from the task's folder through the current directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelveNex.Plugins.Xml.Tests
{
    /// <summary>
    /// A temporary folder holding a task file and its inputs, run through the host's task runner.
    /// </summary>
    public sealed class TaskFolder : IDisposable
    {
        public TaskFolder()
        {
            Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
        }

        public string Folder { get; private set; }
        public TaskRunner Runner { get; private set; }
        public string Output { get; private set; }

        public string Write(string name, string text)
        {
            File.WriteAllText(Path.Combine(Folder, name), text);
            return Path.Combine(Folder, name);
        }

        public string Read(string name)
        {
            return File.ReadAllText(Path.Combine(Folder, name));
        }

        /// <summary>
        /// Runs the steps as one task in a new runner and returns its exit code.
        /// </summary>
        public int Run(string steps)
        {
            StringWriter writer = new StringWriter();
            Runner = new TaskRunner(new[] { typeof(XmlPlugin).Assembly }, writer);
            int code = Runner.Run(Write("task.aml", "<AMTASK>" + steps + "</AMTASK>"));
            Output = writer.ToString();
            return code;
        }

        public void RunOk(string steps)
        {
            Assert.True(Run(steps) == 0, Output);
        }

        /// <summary>
        /// The task must stop with the error code given.
        /// </summary>
        public void RunFails(string steps, int code)
        {
            Assert.Equal(1, Run(steps));
            Assert.Contains("failed: " + code + " ", Output);
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
