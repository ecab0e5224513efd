/*
 * Holds a serializable grid of building plots, arranged as shelves of PlotsPerShelf slots and
 * stored flat in PlotInfos, along with the building symbols allowed in them. Serialize handles the
 * three fields and then fires PlotInfoUpdated, so listeners see the data right after each pass.
 * Plots are found either by shelf and index, mapped to a flat position, or by a linear search on
 * the plot's BuildingId.
 */
using System;
using static JsonSerializable;
using System.Collections.Generic;

public class Plattle : ISerializable
{
		public string[] ValidPlots;
		public List<PlotInfo> PlotInfos;
		/// <summary>
		/// Defaults to 6 until "plots_per_shelf" is read from the serializer.
		/// </summary>
		public int PlotsPerShelf = 6;

		public Plattle ()
		{
		}

		public event Action PlotInfoUpdated;

		public void Serialize(IStreamSerializer s)
		{
				s.SerializeArray ("valid_plots", ref ValidPlots);
				s.SerializeList ("plots", ref PlotInfos);
				s.Serialize ("plots_per_shelf", ref PlotsPerShelf);

				// Fired at the end of every Serialize call.
				DispatchEvent(PlotInfoUpdated);
		}

		public bool HasPlotInfo(int shelf, int index)
		{
				// Flat position: shelf 2, index 3 with 6 plots per shelf gives 2*6+3 = 15, which
				// exists only if PlotInfos holds at least 16 entries.
				int index2d = shelf * PlotsPerShelf + index;
				return PlotInfos.Count > index2d;
		}

		public PlotInfo GetPlotInfo(int shelf, int index)
		{
				if (!HasPlotInfo (shelf, index))
				{
						throw new Exception ("There is not a valid PlotInfo for shelf '" + shelf + "' and index '" + index + "'");
				}

				int index2d = shelf * PlotsPerShelf + index;
				return PlotInfos[index2d];
		}

		public PlotInfo GetPlotInfo (int buildingId)
		{
				// Returns the first plot whose BuildingId matches and throws if none does, whereas
				// TryGetPlotInfo returns false instead.
				for (int i = 0; i < PlotInfos.Count; i++)
				{
						if (PlotInfos [i].BuildingId == buildingId)
								return PlotInfos [i];
				}
				throw new Exception ("A PlotInfo could not be found for a Building Id of '" + buildingId + "'");
		}

		public bool TryGetPlotInfo (Building building, out PlotInfo plotInfo)
		{
				plotInfo = null;

				for (int i = 0; i < PlotInfos.Count; i++)
				{
						if (PlotInfos [i].BuildingId == building.id)
						{
								plotInfo = PlotInfos [i];
								return true;
						}
				}

				return false;
		}

		private void DispatchEvent(Action action)
		{
				if (!ReferenceEquals(action, null))
						action();
		}

        public bool IsInPlot(Building building)
        {
            for (int i = 0; i < PlotInfos.Count; i++)
            {
                if (PlotInfos[i].BuildingId == building.id)
                {
                    return true;
                }
            }
            return false;
        }

        public bool ValidBuildingForPlots(string symbol)
        {
            // Looks for an exact, case-sensitive match of the symbol in ValidPlots.
            return Array.IndexOf(ValidPlots, symbol) >= 0;
        }

        /// <summary>
        /// Scans in list order and returns the BuildingId of the first Unlocked plot, not its
        /// position. Returns null when no plot is unlocked.
        /// </summary>
        public int? FirstAvailableEmptyPlot()
        {
            for(int i = 0; i < PlotInfos.Count; i++)
            {
                if (PlotInfos[i].PlotState == PlotInfo.State.Unlocked)
                {
                    return PlotInfos[i].BuildingId;
                }
            }
            return null;
        }
}
