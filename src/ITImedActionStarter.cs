using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A temporary interface to split up the timed starter from the classes that are starting timed jobs.
/// </summary>
public interface ITimedActionStarter {

    /// <summary>
    /// costs is passed by ref, so the callee may replace the list.
    /// </summary>
    void ProductionCosts( ref IList<ServerData.Commerce.ICommerceCost> costs, int amount = 1);
    int ProductionTime(int amount = 1);

}
