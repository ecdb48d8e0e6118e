/*
 * Holds a three-part version number as Major, Minor and Release integers.
 */
namespace ZalviRo.Driver.WCF
{
    using System;
    
public class Version
{

    public int Major { get; set; }

    public int Minor { get; set; }

    public int Release { get; set; }

}

}
