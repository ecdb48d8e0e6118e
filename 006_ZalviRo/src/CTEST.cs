/// <summary>
/// Two empty public classes, each with only a parameterless constructor that does nothing.
/// </summary>
public class CTEST0
{
    public CTEST0() { }
}

public class CTEST
{

    public CTEST()
    {

    }
}
