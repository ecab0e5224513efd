/*
 * Seven kinds of mail body, from plain text to battle, obituary and receipt reports.
 */
using UnityEngine;

namespace Mailbox
{
	public enum BodyType
	{
		Text,
		Battle,
		Resource,
		Scouting,
		Mission,
		Obituary,
		Receipt,
	}
}
