using System;
using ZalneNex.Utility;
using ZalneNex.Utility.ChineseCalender;

// Usage: ZalneNexExample.exe [yyyy-MM-dd] [汉字]
class Program
{
    static void Main(string[] args)
    {
        DateTime date = args.Length > 0 ? DateTime.Parse(args[0]) : DateTime.Today;
        string word = args.Length > 1 ? args[1] : "中国银行";

        int runs = IniEx.IniReadInt("example", "runs", 0) + 1;
        IniEx.IniWriteInt("example", "runs", runs);
        Console.WriteLine("config.ini [example] runs=" + IniEx.IniReadInt("example", "runs", 0));

        Console.WriteLine(THQDate.ShowFullString2(date));
        var thq = new THQDate(date);
        Console.WriteLine("年: " + thq.YearGan.Name + thq.YearZhi.Name);
        Console.WriteLine(word + " -> " + JianPin2.GetJP(word));
    }
}
