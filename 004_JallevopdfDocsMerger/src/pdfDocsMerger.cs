using System.Runtime.InteropServices;
using System;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;

namespace Jallevo.pdfDocsMerger
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("D9EFFD70-F37C-4F8D-86A9-41613CE34E3B")]
    [ProgIdAttribute("JallevoPdfMerger.Merger")]
    public class pdfDocsMerger
    {
        public string FullPath = Path.GetTempPath(); // the path to the folder (or subfolders) to search for the pdf docs
        public string Filename = "FinalDocument.pdf"; // the file to save the merged docs as
        public Boolean OpenFile = true; // whether or not to open the resulting file

        public Boolean Merge()
        {
            // Order follows whatever Directory.GetFiles returns, which is not guaranteed sorted.
            String[] pdfs = Directory.GetFiles(FullPath, "*.pdf", SearchOption.AllDirectories);
            PdfDocument outPdf = new PdfDocument();
            
            foreach (string pdf in pdfs)
            {
                // The output of an earlier run, when it lies in the searched folder, is not merged again.
                if (string.Equals(Path.GetFullPath(pdf), Path.GetFullPath(Filename), StringComparison.OrdinalIgnoreCase)) continue;
                // Import mode is required so pages can be added to another document; each file is
                // opened here, and a password-protected or damaged PDF throws and aborts the whole
                // merge.
                PdfDocument inPdf = PdfReader.Open(pdf, PdfDocumentOpenMode.Import);
                int count = inPdf.PageCount;
                for (int idx = 0; idx < count; idx++)
                {
                    PdfPage page = inPdf.Pages[idx];
                    outPdf.AddPage(page);
                }
            }

            // A relative Filename resolves against the current directory, not FullPath.
            outPdf.Save(Filename);

            if (OpenFile)
            {
                System.Diagnostics.Process.Start(Filename);
            }

            // Reports only that the file exists, so an older file with that name also yields true.
            return File.Exists(Filename);
        }
    }
}
