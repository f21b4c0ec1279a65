namespace Ixvirel.RCL.Base
{
    public partial class _Imports
    {
    }
}
