namespace BluePrismCnv.Business.Sherpa;

public interface IPositionsArranger
{
    /// <summary>
    /// Turns the stages' display positions into block positions.
    /// </summary>
    void Arrange(SherpaDiagram diagram);
}

/// <summary>
/// Positions start at 0; the blocks of one stage stand under each other.
/// </summary>
public class PositionsArranger : IPositionsArranger
{
    const double stackStep = 60;

    public void Arrange(SherpaDiagram diagram)
    {
        if (diagram.Blocks.Count == 0)
            return;
        double minX = diagram.Blocks.Min(x => x.Stage!.X);
        double minY = diagram.Blocks.Min(x => x.Stage!.Y);
        foreach (IGrouping<string, SherpaBlock> stageBlocks in diagram.Blocks.GroupBy(x => x.Stage!.Id))
        {
            int i = 0;
            foreach (SherpaBlock block in stageBlocks)
            {
                block.X = block.Stage!.X - minX;
                block.Y = block.Stage.Y - minY + stackStep * i++;
            }
        }
    }
}
