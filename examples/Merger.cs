/*
 * Runs the PDF merger's COM class with a folder and an output name, then reopens the written file
 * with PdfSharp only to print its page count.
 */
using System;
using PdfSharp.Pdf.IO;

static partial class Program
{
    // Examples.exe merger <folder> <output.pdf> [open]
    static void Merger(string[] args)
    {
        dynamic merger = Create("JallevoPdfMerger.Merger");
        merger.FullPath = args[0];
        merger.Filename = args[1];
        merger.OpenFile = args.Length > 2 && args[2] == "open";
        Console.WriteLine("Merge: " + merger.Merge());
        Console.WriteLine("Pages: " + PdfReader.Open(args[1], PdfDocumentOpenMode.Import).PageCount);
    }
}
