using UnityEngine;

/// <summary>
/// Holds the current winning result as static fields shared by all code; Clear resets them to zero,
/// null and false.
/// </summary>
public static class WheelData
{
    public static int WinNumber;                  
    public static int[] WinNumberTriple;        

    public static bool IsTriple;                 
    public static bool IsSet;                    

    public static void Clear()
    {
        WinNumber = 0;
        WinNumberTriple = null;
        IsTriple = false;
        IsSet = false;      
    }
}
