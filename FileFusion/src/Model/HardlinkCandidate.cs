/*
 * Pairs one source file with a list of other files grouped as its candidates.
 */
using System.Collections.Generic;
using System.IO;

namespace FileFusion.Model;

public class HardlinkCandidate
{
    public FileInfo SourceFile { get; set; }

    public List<FileInfo> Candidates { get; set; }
}
