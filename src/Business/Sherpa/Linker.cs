using BluePrismCnv.Business.BluePrism.Models;

namespace BluePrismCnv.Business.Sherpa;

public interface ILinker
{
    /// <summary>
    /// Turns the stages' links into the diagram's connections.
    /// </summary>
    void Link(SherpaDiagram diagram);
}

/// <summary>
/// The blocks of one stage follow each other through Out; a stage's onsuccess leaves its last block
/// through Out, ontrue and onfalse through True and False. Links pass through anchors.
/// </summary>
public class Linker : ILinker
{
    public void Link(SherpaDiagram diagram)
    {
        Dictionary<string, XStage> stages = diagram.Page.Stages.ToDictionary(x => x.Id);
        Dictionary<string, List<SherpaBlock>> blocksByStage = diagram.Blocks.GroupBy(x => x.Stage!.Id).ToDictionary(x => x.Key, x => x.ToList());

        SherpaBlock? target(string? stageId)
        {
            while (stageId != null && stages.TryGetValue(stageId, out XStage? stage))
            {
                if (blocksByStage.TryGetValue(stageId, out List<SherpaBlock>? blocks))
                    return blocks[0];
                stageId = stage.Type == StageTypesEm.Anchor ? stage.OnSuccess : null;
            }
            return null;
        }

        foreach ((string stageId, List<SherpaBlock> blocks) in blocksByStage)
        {
            for (int i = 1; i < blocks.Count; i++)
                diagram.Connections.Add(new(blocks[i - 1].Id, "Out", blocks[i].Id));

            XStage stage = stages[stageId];
            foreach ((string port, string? link) in new[] { ("Out", stage.OnSuccess), ("True", stage.OnTrue), ("False", stage.OnFalse) })
                if (target(link) is { } to)
                    diagram.Connections.Add(new(blocks[^1].Id, port, to.Id));
        }
    }
}
