/*
 * Progress state of a UI stage: not started, running, or finished.
 */
namespace BluePrismCnv.Views;

public enum StageEm
{
    Inactive,
    Working,
    Done
}
