/*
 * Reads a file's owner and access rules and keeps, for each of three identities (the file's owner,
 * BUILTIN\Users and BUILTIN\Administrators), one representative rule. A non-inherited rule is
 * preferred over an inherited one. The constructor then derives Priority from the first of those
 * rules that exists, taken in that order. Any failure is logged and the constructor returns early,
 * leaving the later properties null or at their defaults. Equals compares two instances by the
 * same ordered rules.
 */
using AbMft.FileSystemScanner;
using AbLog.Commons.Interfaces;
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace FusionGlobal.Models
{
    public class FusionFileSecurity
    {
        #region Constructors
        /// <summary>
        /// Constructor call with an AbMft FileEntry.
        /// </summary>
        public FusionFileSecurity(FileEntry entry, IAbLog logger = null) : this(entry.FullPath ?? string.Empty, logger)
        {

        }

        /// <summary>
        /// Extracts all ACLs.
        /// </summary>
        /// <param name="filePath">Full file path.</param>
        public FusionFileSecurity(string filePath, IAbLog logger = null)
        {
            // Both constructors leave FusionEntry null; callers must assign it themselves.
            FusionEntry = null;

            // Check if file path is valid
            if (string.IsNullOrWhiteSpace(filePath))
            {
                logger?.Error("FilePath was empty.");
                // An early return leaves Owner, all three rules and AclCollection null, and
                // Priority at its enum default rather than NotSet.
                return;
            }

            // Get the File Modes
            FileSecurity fileSecurity;
            try
            {
                // Reads the file's security descriptor. A missing file and any other failure are
                // each logged by message only before the constructor gives up.
                fileSecurity = new FileInfo(filePath).GetAccessControl();
            }
            catch(FileNotFoundException fnfe)
            {
                logger?.Error(fnfe.Message);
                return;
            }
            catch(Exception e)
            {
                logger?.Error(e.Message);
                return;
            }

            // Get the Owner of the File
            try
            {
                // The owner is translated to NTAccount form so it can be compared as a string with
                // rule identities, which are requested in the same form below.
                Owner = fileSecurity.GetOwner(typeof(NTAccount)).ToString();
            }
            catch (Exception e)
            {
                logger?.Error($"Could not retrieve Owner. Error: {e}");
                AclCollection = null;
                return;
            }

            // Get the ACLs
            try
            {
                // Both flags are true, so explicit and inherited rules are returned together.
                AclCollection = fileSecurity.GetAccessRules(true, true, typeof(NTAccount));
            }
            catch (Exception e)
            {
                logger?.Error($"Could not retrieve ACLs. Error: {e}");
                AclCollection = null;
                return;
            }

            // For each identity the first matching rule is kept. A later rule replaces it only
            // when the kept rule is inherited and the new one is not. For example, an inherited
            // Allow Read followed by an explicit Deny Write for the owner leaves the explicit
            // Deny.
            foreach (FileSystemAccessRule rule in AclCollection)
            {
                // Check if the Rule is for the current user
                if (rule.IdentityReference.Value.Equals(Owner, StringComparison.OrdinalIgnoreCase))
                {
                    if (CurrentUserAccessRule != null && CurrentUserAccessRule.IsInherited && !rule.IsInherited)
                    {
                        // Check if the rule is inheretted
                        CurrentUserAccessRule = rule;
                    }
                    else if (CurrentUserAccessRule == null)
                    {
                        // If no rule was set, set it
                        CurrentUserAccessRule = rule;
                    }
                }
                // Check if rule is for the Users group
                else if (rule.IdentityReference.Value.Equals("BUILTIN\\Users"))
                {
                    if (UserAccessRule != null && UserAccessRule.IsInherited && !rule.IsInherited)
                    {
                        // Check if the rule is inheretted
                        UserAccessRule = rule;
                    }
                    else if (UserAccessRule == null)
                    {
                        // If no rule was set, set it
                        UserAccessRule = rule;
                    }
                }
                // Check the the Rule is for the Administrator group
                else if (rule.IdentityReference.Value.Equals("BUILTIN\\Administrators", StringComparison.OrdinalIgnoreCase))
                {
                    if (AdminAccessRule != null && AdminAccessRule.IsInherited && !rule.IsInherited)
                    {
                        // Check if the rule is inheretted
                        AdminAccessRule = rule;
                    }
                    else if (AdminAccessRule == null)
                    {
                        // If no rule was set, set it
                        AdminAccessRule = rule;
                    }
                }
            }

            // Figure out the Priority of the group.
            if (CurrentUserAccessRule != null)
            {
                SetPriority(CurrentUserAccessRule, FileAccessRole.CurrentUser);
            }
            else if (UserAccessRule != null)
            {
                SetPriority(UserAccessRule, FileAccessRole.User);
            }
            else if (AdminAccessRule != null)
            {
                SetPriority(AdminAccessRule, FileAccessRole.Administrator);
            }
            else
            {
                Priority = FileAccessPriority.NotSet;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Checks only the owner's kept rule and requires its rights to equal FullControl exactly.
        /// A Modify rule returns false, and the Allow or Deny type is not checked.
        /// </summary>
        public bool HasReadWriteAccess()
        {
            return CurrentUserAccessRule != null && CurrentUserAccessRule.FileSystemRights == FileSystemRights.FullControl;
        }

        /// <summary>
        /// Deny rules leave Priority unchanged. For Allow rules, rights are tested from strongest
        /// to weakest and the first match wins; HasFlag needs every bit of the tested value. Modify
        /// contains ReadAndExecute, so Modify gives High. Read plus Write without the execute bit
        /// fails the ReadAndExecute tests and ends at VeryLow. Write alone matches none and gives
        /// NotSet.
        /// </summary>
        private void SetPriority(FileSystemAccessRule rule, FileAccessRole role)
        {
            if(rule.AccessControlType == AccessControlType.Allow)
            {
                if (rule.FileSystemRights.HasFlag(FileSystemRights.FullControl))
                {
                    switch (role)
                    {
                        case FileAccessRole.CurrentUser: Priority = FileAccessPriority.CU_VeryHigh; break;
                        case FileAccessRole.User: Priority = FileAccessPriority.U_VeryHigh; break;
                        case FileAccessRole.Administrator: Priority = FileAccessPriority.A_VeryHigh; break;
                    }
                }
                else if (rule.FileSystemRights.HasFlag(FileSystemRights.ReadAndExecute) && rule.FileSystemRights.HasFlag(FileSystemRights.Modify))
                {
                    switch (role)
                    {
                        case FileAccessRole.CurrentUser: Priority = FileAccessPriority.CU_High; break;
                        case FileAccessRole.User: Priority = FileAccessPriority.U_High; break;
                        case FileAccessRole.Administrator: Priority = FileAccessPriority.A_High; break;
                    }
                }
                else if (rule.FileSystemRights.HasFlag(FileSystemRights.ReadAndExecute) && rule.FileSystemRights.HasFlag(FileSystemRights.Write))
                {
                    switch (role)
                    {
                        case FileAccessRole.CurrentUser: Priority = FileAccessPriority.CU_Medium; break;
                        case FileAccessRole.User: Priority = FileAccessPriority.U_Medium; break;
                        case FileAccessRole.Administrator: Priority = FileAccessPriority.A_Medium; break;
                    }
                }
                else if (rule.FileSystemRights.HasFlag(FileSystemRights.ReadAndExecute))
                {
                    switch (role)
                    {
                        case FileAccessRole.CurrentUser: Priority = FileAccessPriority.CU_Low; break;
                        case FileAccessRole.User: Priority = FileAccessPriority.U_Low; break;
                        case FileAccessRole.Administrator: Priority = FileAccessPriority.A_Low; break;
                    }
                }
                else if (rule.FileSystemRights.HasFlag(FileSystemRights.Read))
                {
                    switch (role)
                    {
                        case FileAccessRole.CurrentUser: Priority = FileAccessPriority.CU_VeryLow; break;
                        case FileAccessRole.User: Priority = FileAccessPriority.U_VeryLow; break;
                        case FileAccessRole.Administrator: Priority = FileAccessPriority.A_VeryLow; break;
                    }
                }
                else
                {
                    Priority = FileAccessPriority.NotSet;
                }
            }
        }

        /// <summary>
        /// Compares the highest-ranked rule either object has; the other object must have a rule for
        /// the same identity. Two objects without rules are equal. Passing null or another type throws.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Each block compares only rights and Allow/Deny type, never the identity string. For
            // example, if neither side has an owner rule and this one has a Users rule that the
            // other lacks, the result is false without looking at Administrators.
            if(CurrentUserAccessRule != null || ((FusionFileSecurity)obj).CurrentUserAccessRule != null)
            {
                if (CurrentUserAccessRule != null && ((FusionFileSecurity)obj).CurrentUserAccessRule != null && CurrentUserAccessRule.AccessControlType == ((FusionFileSecurity)obj).CurrentUserAccessRule.AccessControlType && CurrentUserAccessRule.FileSystemRights == ((FusionFileSecurity)obj).CurrentUserAccessRule.FileSystemRights)
                    return true;
                else
                    return false;
            }

            if (UserAccessRule != null || ((FusionFileSecurity)obj).UserAccessRule != null)
            {
                if (UserAccessRule != null && ((FusionFileSecurity)obj).UserAccessRule != null && UserAccessRule.AccessControlType == ((FusionFileSecurity)obj).UserAccessRule.AccessControlType && UserAccessRule.FileSystemRights == ((FusionFileSecurity)obj).UserAccessRule.FileSystemRights)
                    return true;
                else
                    return false;
            }

            if (AdminAccessRule != null || ((FusionFileSecurity)obj).AdminAccessRule != null)
            {
                if (AdminAccessRule != null && ((FusionFileSecurity)obj).AdminAccessRule != null && AdminAccessRule.AccessControlType == ((FusionFileSecurity)obj).AdminAccessRule.AccessControlType && AdminAccessRule.FileSystemRights == ((FusionFileSecurity)obj).AdminAccessRule.FileSystemRights)
                    return true;
                else
                    return false;
            }

            // Reached only when neither object has any of the three rules.
            return true;
        }

        /// <summary>
        /// Uses the per-instance hash from object, which does not depend on the rules that Equals
        /// compares.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Not set by either constructor.
        /// </summary>
        public FileEntry FusionEntry { get; set; }

        public string Owner { get; set; }

        public FileSystemAccessRule CurrentUserAccessRule { get; set; }

        public FileSystemAccessRule UserAccessRule { get; set; }

        public FileSystemAccessRule AdminAccessRule { get; set; }

        /// <summary>
        /// Stays at its enum default when reading stopped early or when the deciding rule was a
        /// Deny.
        /// </summary>
        public FileAccessPriority Priority { get; set; }

        /// <summary>
        /// Null when reading the owner or the rules failed, and never set when reading the security
        /// descriptor failed.
        /// </summary>
        public AuthorizationRuleCollection AclCollection { get; set; }
        #endregion
    }
}
