namespace BluePrismCnv.Business;

/// <summary>
/// How a process is converted; the folders may be empty.
/// </summary>
/// <param name="CleanObjFilesDecisionCallback">Asked with an object's folder that already holds files: true cleans
/// and converts the object again, false keeps the files.</param>
public record ConvertSettings(bool IsCleanFolder,
                              bool IsCollapsedToDoContainers,
                              bool IsAddStopForToDoContainers,
                              bool IsOuterXmlAsToDoName,
                              string LibraryFolder,
                              string VBOFolder,
                              string DllFolder,
                              IEnumerable<string> PoliticsPaths,
                              Func<string, Task<bool>> CleanObjFilesDecisionCallback);

public record ConvertResult(string SherpaProjectFilePath);
