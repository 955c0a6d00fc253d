// Lists IIS application pools through each of SM, SM79 and SM6.
using System;
using Lordenia.Layer1;

static class Program
{
    static void Main()
    {
        Console.WriteLine("SM:   " + string.Join(", ", SM.GetApplicationPools()));
        Console.WriteLine("SM79: " + string.Join(", ", SM79.GetApplicationPools()));
        Console.WriteLine("SM6:  " + string.Join(", ", SM6.GetApplicationPools()));
    }
}
