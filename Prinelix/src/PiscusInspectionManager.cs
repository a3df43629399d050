/*
 * Singleton with the creature type enum and a shared creature list.
 */
using Prinelix;
using System.Collections.Generic;

public class PiscusInspectionManager : Singleton<PiscusInspectionManager>
{
	public enum PiscusType
	{
		ALL = 0,
		SHARK_TIGER,
		SHARK_WHITE,
		SHARK_REEF,
		MARLIN
	}

	public List<Piscus_Creature> piscuses = new List<Piscus_Creature>();
}
