/*
 * Holds one running savings total as a long.
 */
namespace FileFusion.Model;

public class History
{
    public long TotalSavings { get; set; }
}
