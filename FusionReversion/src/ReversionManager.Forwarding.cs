/*
 * Lets ReversionManager pass reversion progress on to its own listeners, and gives it a
 * two-argument constructor. That constructor chains to the three-argument one with a new
 * AsyncReversionWorker built from the log and a HardlinkWrapper that uses the same log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using FusionReversion.Models;
using FusionReversion.AsyncWorker;
using FusionGlobal.Models;
using AbLog.Commons.Interfaces;
using FusionHardlink;
using AbCommons.Helper;
using AbCommons.Models;

namespace FusionReversion
{
    public partial class ReversionManager
    {
        public delegate void ReversionForwardProgressEvent(int progress);
        public ReversionForwardProgressEvent ForwardUpdateEvent;
        public ReversionForwardFinishedEvent ForwardFinishedEvent;
        public EntryReversionForwardFinishedEvent ForwardEntryFinishedEvent;

        public delegate void ReversionForwardFinishedEvent();

        public delegate void EntryReversionForwardFinishedEvent(UndoAnalytics analytics);

        public ReversionManager(AppInformation appInfo, IAbLog log)
            : this(appInfo, log, new AsyncReversionWorker(log, new HardlinkWrapper(log)))
        {
        }
        
        /// <summary>
        /// Passes the percentage on unchanged; with no ForwardUpdateEvent listener it does nothing.
        /// </summary>
        private void ReversionUpdate(int progress)
        {
            ForwardUpdateEvent?.Invoke(progress);
        }

    }
}
