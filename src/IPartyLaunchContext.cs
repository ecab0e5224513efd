/*
 * Launches a party from survivor ids and a council id, taking an afterLaunch callback.
 */
using System;
using System.Collections.Generic;

interface IPartyLaunchContext
{
	void Launch(IList<int> survivorIds, int councilId, Action afterLaunch);
}
