/*
 * Builds blank PDFs with PdfSharp in fresh temporary folders. Checks that pdfDocsMerger merges
 * every PDF under FullPath, subfolders included, into Filename, and that an unreadable PDF makes
 * Merge throw.
 */
using System;
using System.IO;
using Jallevo.pdfDocsMerger;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

public class PdfMergerTests
{
    static string NewFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        return folder;
    }

    static void MakePdf(string file, int pages)
    {
        var document = new PdfDocument();
        for (int i = 0; i < pages; i++) document.AddPage();
        document.Save(file);
    }

    [Fact]
    public void MergeJoinsEveryPdfUnderTheFolder()
    {
        string folder = NewFolder();
        Directory.CreateDirectory(Path.Combine(folder, "sub"));
        MakePdf(Path.Combine(folder, "one.pdf"), 1);
        MakePdf(Path.Combine(folder, "sub", "two.pdf"), 2);
        // The output goes to a second fresh folder so the merge cannot pick it up: one page plus
        // two gives three.
        string output = Path.Combine(NewFolder(), "merged.pdf");

        var merger = new pdfDocsMerger { FullPath = folder, Filename = output, OpenFile = false };

        Assert.True(merger.Merge());
        Assert.Equal(3, PdfReader.Open(output, PdfDocumentOpenMode.Import).PageCount);

        // An output in the searched folder is not merged into the next run.
        merger.Filename = Path.Combine(folder, "merged.pdf");
        // This run writes merged.pdf into the searched folder. The next run must skip it, or the
        // count would grow from three to six.
        merger.Merge();
        Assert.True(merger.Merge());
        Assert.Equal(3, PdfReader.Open(merger.Filename, PdfDocumentOpenMode.Import).PageCount);
    }

    [Fact]
    public void DamagedPdfAbortsTheMerge()
    {
        string folder = NewFolder();
        MakePdf(Path.Combine(folder, "one.pdf"), 1);
        File.WriteAllText(Path.Combine(folder, "damaged.pdf"), "not a pdf");

        var merger = new pdfDocsMerger { FullPath = folder, Filename = Path.Combine(NewFolder(), "merged.pdf"), OpenFile = false };

        // ThrowsAny accepts any exception type, so this fixes only that the damaged file stops
        // Merge, not how.
        Assert.ThrowsAny<Exception>(() => merger.Merge());
    }
}
