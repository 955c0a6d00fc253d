// Lists the products' download locations, then checks the proxy given as "host port [user password]".
using System;
using XWData;

class Program
{
    static void Main(string[] args)
    {
        foreach (IWebData product in new IWebData[] { new Forensics(), new Investigator(), new Imager(), new Byod() })
            Console.WriteLine(product.Program + ": " + product.ProductionFullURL);
        if (args.Length < 2) return;
        try { Console.WriteLine("Proxy works: " + new ProxyInfo(args[0], int.Parse(args[1]), args.Length > 2 ? args[2] : "", args.Length > 3 ? args[3] : "").Test()); }
        catch (Exception ex) { Console.WriteLine("Proxy check failed: " + ex.Message); }
    }
}
