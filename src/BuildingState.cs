/*
 * Building lifecycle states; Completed aliases Produced, and Deleting and the states after it
 * continue numbering from Produced's value.
 */
using UnityEngine;
using ServerData;
using ServerData.Buildings;
using TalreRia;

public enum BuildingState{
	Invalid,
	Unbuilt,
	ReadyToBuild,
	ReadyToUpgrade,
	Active, // culture house
	Building,
	Upgrading,
	Built,
	Upgraded,
	ReadyToProduce,
	Producing,
	Produced,
	Completed = Produced,
	Deleting,
	Deleted,
	Selected,
	Upgrading_Selected,
	Producing_Selected,
	Enter
}
