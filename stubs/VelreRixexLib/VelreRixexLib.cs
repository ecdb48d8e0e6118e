// Stand-in for the report engine's COM type library VelreRixexLib (part of the absent native engine).
// Its callers (118's VelreRix.Helper, WMUConnection) only name the interface as a parameter and field
// type; no member of it is called.
namespace VelreRixexLib
{
    public interface IVelreRix
    {
    }
}
