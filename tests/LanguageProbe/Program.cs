// Test helper: prints the language that part 004's LanguageController picks for this process's
// command line, as the lighting design program starts the plug-in with a language id.
using System;
using PremiumPlugInTemplate.Controller;

public static class Program
{
    public static void Main()
    {
        Console.WriteLine(new LanguageController().LanguageId);
    }
}
