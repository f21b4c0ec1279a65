namespace Ixvirel.RCL.Base.Routes.Instructions
{
    /// <summary>
    /// Instruction states sent by the service by name. Renaming a member breaks parsing.
    /// Whether the current instructions are still valid or the route needs to be recalculated.
    /// </summary>
    public enum InstructionsState
    {
        None,
        Start,
        OneKilometerLeft,
        HundredMeterLeft,
        MetersLeft,
        WrongWay,
        Turn,
        NoGpsSignal,
        AlmostThereLeft,
        AlmostThereRight,
        AlmostThereStraight,
        AlmostThereMetersLeft,
        OneAndHalfKilometerLeft,
        TwoKilometerLeft,
        ThreeKilometerLeft,
        FourKilometerLeft,
        OneMeterLess,
        POICategory,
        Destination,
        FiveHundredMeterLeft,
        OneFloorLeft,
        TwoFloorLeft,
        ThreeFloorLeft,
        FourFloorLeft,
        FiveFloorLeft,
        MoreThanFiveFloorsLeft,
        TrafficWarning,
        NextRoutePart,
        ElevatorEscalator,
        okay, recalc
    }
}
