// Stand-in for the tween package used with the game engine (LeanTween): the eases a tween can
// take, and the loop types that setLoopType takes.
public enum LeanTweenType
{
	linear,
	easeOutQuad,
	easeInQuad,
	easeInOutQuad,
	easeInSine,
	easeOutSine,
	easeInOutSine,
	once,
	clamp,
	pingPong
}
