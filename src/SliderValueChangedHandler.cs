namespace Sellaren
{
	public delegate void SliderValueChangedHandler(float value);
}
