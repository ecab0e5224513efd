/// <summary>
/// Selects a distance heuristic; values start at 1, so 0 matches no member.
/// </summary>
public enum HeuristicFormula{
	Manhattan=1,
	MaxDXDY=2,
	DiagonalShortCut=3,
	Euclidean=4,
	EuclideanNoSQR=5,
	Custom1=6
}
