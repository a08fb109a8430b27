// Example host: one form holding a SymbolLookupControl; each NewSymbol is printed as "symbol description".
// The first argument, when given, is the SymbolsFile.
using System;
using System.Windows.Forms;
using SymbolLookup;

static class Program
{
    /// <summary>
    /// Windows Forms needs the thread that runs the form to be a single-threaded apartment.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        var lookup = new SymbolLookupControl { Dock = DockStyle.Top };
        if (args.Length > 0)
            lookup.SymbolsFile = args[0];
        lookup.NewSymbol += (sender, e) => Console.WriteLine(e.Symbol + " " + e.Description);

        var form = new Form { Text = "SymbolLookup example", Width = 480, Height = 240 };
        form.Controls.Add(lookup);
        Application.Run(form);
    }
}
