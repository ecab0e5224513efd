/// <summary>
/// A ResourceProduction subtype that adds no behaviour of its own.
/// </summary>
public class ScrapProduction : ResourceProduction
{
}
