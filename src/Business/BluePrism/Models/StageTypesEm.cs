namespace BluePrismCnv.Business.BluePrism.Models;

/// <summary>
/// Blue Prism's stage type names; an unknown name reads as Undefined.
/// </summary>
public enum StageTypesEm
{
    Undefined,
    Start,
    End,
    Action,
    Decision,
    Calculation,
    MultipleCalculation,
    Data,
    Collection,
    SubSheet,
    SubSheetInfo,
    ProcessInfo,
    Note,
    Anchor,
    Navigate,
    Read,
    Write,
    WaitStart,
    WaitEnd,
    Code,
    Exception,
    Recover,
    Resume,
    LoopStart,
    LoopEnd,
    Block,
    ChoiceStart,
    ChoiceEnd,
    Alert,
    Process
}
