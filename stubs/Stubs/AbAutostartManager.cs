// Stand-in for the AbAutostartManager library: scheduled-task entries that start a program,
// kept in the Windows Task Scheduler through the TaskScheduler package.
using System;
using AbAutostartManager.Enum;
using AbAutostartManager.Interface;
using AbAutostartManager.Model;
using AbCommons.Models;
using Microsoft.Win32.TaskScheduler;

namespace AbAutostartManager.Enum
{
    public enum StartTrigger
    {
        /// <summary>Runs on the entry's time trigger.</summary>
        Daily,
        /// <summary>Runs when the user logs on.</summary>
        OnEvent,
    }
}

namespace AbAutostartManager.Interface
{
    public interface ITimeTrigger
    {
        Trigger CreateTrigger();
    }
}

namespace AbAutostartManager.Model.TimeTriggers
{
    public class DailyTimeTrigger : ITimeTrigger
    {
        private readonly DateTime _start;
        private readonly short _daysInterval;
        private readonly bool _enabled;

        public DailyTimeTrigger(DateTime start, short daysInterval, bool enabled)
        {
            _start = start;
            _daysInterval = daysInterval;
            _enabled = enabled;
        }

        public Trigger CreateTrigger() => new DailyTrigger(_daysInterval) { StartBoundary = _start, Enabled = _enabled };
    }
}

namespace AbAutostartManager.Model
{
    /// <summary>
    /// One task of the root task folder, named by the task name.
    /// </summary>
    public class AutostartTaskSchedulerEntry
    {
        private readonly string _taskName;
        private readonly Func<TaskDefinition> _definition;

        internal AutostartTaskSchedulerEntry(string taskName, Func<TaskDefinition> definition)
        {
            _taskName = taskName;
            _definition = definition;
        }

        public bool IsAutostartEnabled => TaskService.Instance.GetTask(_taskName)?.Enabled == true;

        public void CreateEntry()
        {
            TaskService.Instance.RootFolder.RegisterTaskDefinition(_taskName, _definition());
        }

        public void DeleteEntry()
        {
            TaskService.Instance.RootFolder.DeleteTask(_taskName, false);
        }
    }
}

namespace AbAutostartManager
{
    public static class AutostartEntryFactory
    {
        public static AutostartTaskSchedulerEntry GetAutostartTaskSchedulerEntry(AppInformation appInformation,
                                                                                 string taskName,
                                                                                 string executablePath,
                                                                                 string arguments,
                                                                                 string workingDirectory,
                                                                                 string description,
                                                                                 StartTrigger startTrigger,
                                                                                 bool continueTaskOverMultipleExecutions,
                                                                                 bool hideFromUser,
                                                                                 TimeSpan? repetitionInverval,
                                                                                 ITimeTrigger timeTrigger)
        {
            return new AutostartTaskSchedulerEntry(taskName, () =>
            {
                var definition = TaskService.Instance.NewTask();
                definition.RegistrationInfo.Author = appInformation?.CompanyName;
                definition.RegistrationInfo.Description = description;
                definition.Actions.Add(new ExecAction(executablePath, arguments, workingDirectory));

                Trigger trigger = startTrigger == StartTrigger.Daily ? timeTrigger.CreateTrigger() : new LogonTrigger();
                if (repetitionInverval.HasValue)
                {
                    trigger.Repetition.Interval = repetitionInverval.Value;
                }

                definition.Triggers.Add(trigger);
                definition.Settings.Hidden = hideFromUser;
                definition.Settings.MultipleInstances = continueTaskOverMultipleExecutions
                    ? TaskInstancesPolicy.Parallel
                    : TaskInstancesPolicy.IgnoreNew;
                return definition;
            });
        }
    }
}
