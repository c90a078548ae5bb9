/// <summary>
/// A bare value for HOTween to animate when no component field fits.
/// </summary>
public class TweenValue {
	public float factor;
}
