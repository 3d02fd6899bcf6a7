namespace Rhino.Runtime.Code.Serialization
{
}
