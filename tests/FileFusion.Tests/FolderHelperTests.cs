/*
 * Checks that FolderHelper.IsSubdirectory accepts the parent with or without a trailing separator
 * and in another letter case, and that it gives false for the reversed pair and for a folder
 * compared with itself.
 */
using System.IO;
using FileFusion.Helpers;
using Xunit;

namespace FileFusion.Tests
{
    public class FolderHelperTests
    {
        [Fact]
        public void SubfolderIsFoundWhateverTheParentsTrailingSeparatorOrCase()
        {
            var parent = Path.Combine(Path.GetTempPath(), "Parent");
            var child = Path.Combine(parent, "a", "b");

            Assert.True(FolderHelper.IsSubdirectory(parent, child));
            Assert.True(FolderHelper.IsSubdirectory(parent + Path.DirectorySeparatorChar, child));
            Assert.True(FolderHelper.IsSubdirectory(parent.ToUpperInvariant(), child));
            Assert.False(FolderHelper.IsSubdirectory(child, parent));
            Assert.False(FolderHelper.IsSubdirectory(parent, parent));
        }
    }
}
