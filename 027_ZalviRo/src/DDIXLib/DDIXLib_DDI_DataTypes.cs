namespace DDIXLib
{
}
