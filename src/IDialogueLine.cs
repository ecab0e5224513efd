using ServerData;

/// <summary>
/// One spoken line: a speaker name, the text, and speaker images that can be offset by
/// PresentationDirection.
/// </summary>
public interface IDialogueLine
{
	string Speaker { get; }
	string Text { get; }

	/// <summary>
	/// Returns an ImageRef for the speaker's image based on the directional offset
	/// </summary>
	ImageRef SpeakerImageRef { get; }
	
	/// <summary>
	/// Returns an ImageRef to a speaker's image (static or animated) based on the directional offset
	/// </summary>
	/// <param name="dir">The direction to offset (left, center, right) - see PresentationDirection</param>
	ImageRef GetOffsetSpeakerImageRef(PresentationDirection dir);
}
