namespace Ixvirel.RCL.Base.Routes.Instructions
{
    /// <summary>
    /// Whether the current instructions are still valid or the route needs to be recalculated.
    /// </summary>
    public enum InstructionsState
    { 
        okay, recalc
    }
}
