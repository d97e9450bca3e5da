// Stand-in for the promo service (a plain stand-in: nothing is fetched or shown, each call prints
// what it does).
using System;

public static class KetchappPromo
{
    public static void RequestKetchappPromo()
    {
        Console.WriteLine("[promo] promo requested");
    }

    public static void FetchKetchappSquare()
    {
        Console.WriteLine("[promo] square fetched");
    }

    public static void ShowKetchappSquare(float x, float y)
    {
        Console.WriteLine("[promo] square shown at " + x + ", " + y);
    }

    public static void RemoveKetchappSquare()
    {
        Console.WriteLine("[promo] square removed");
    }
}
