/*
 * Builds a hidden, daily Task Scheduler autostart entry. The entry runs the application's launcher
 * with the reminder and silent parameters, and its description is translated.
 */
using AbAutostartManager;
using AbAutostartManager.Enum;
using AbAutostartManager.Model;
using AbAutostartManager.Model.TimeTriggers;
using AbCommons.Helper;
using AbCommons.Models;
using AbDefault;
using AbLanguage.Interface;
using FusionGlobal.Models;
using System;

namespace FileFusion.Helpers;

internal class TaskSchedulerHelper
{
    public static AutostartTaskSchedulerEntry GetTaskSchedulerEntry(AppInformation appInformation, ILanguage language)
    {
        // The trigger's start time is the moment this method runs, so repeated calls produce
        // different start points.
        var timeTrigger = new DailyTimeTrigger(DateTime.Now, 28, true);

        // nameof gives the literal "FileFusion", so renaming that symbol also changes the
        // registered task name.
        string taskName = nameof(FileFusion);
        // The entry starts the launcher path from ApplicationPathHelper, not this process's own
        // executable.
        string executablePath = ApplicationPathHelper.GetAbLauncherPath(appInformation, compareToSelectedVersion: true);
        // The two parameters are joined by a single space into one argument string.
        string parameter = StringConstants.ReminderParameter + " " + AbstractApplication.SilentParameter;
        string description = language.GetTranslation("FileFusion.TaskSchedulerDescription");

        // The named flags set the entry so it does not continue over multiple executions, is
        // hidden from the user and has no repetition interval.
        var autostartTaskSchedulerEntry = AutostartEntryFactory.GetAutostartTaskSchedulerEntry(appInformation,
                                                                                               taskName,
                                                                                               executablePath,
                                                                                               parameter,
                                                                                               null,
                                                                                               description,
                                                                                               StartTrigger.Daily,
                                                                                               continueTaskOverMultipleExecutions: false,
                                                                                               hideFromUser: true,
                                                                                               repetitionInverval: null,
                                                                                               timeTrigger);
        return autostartTaskSchedulerEntry;
    }
}
