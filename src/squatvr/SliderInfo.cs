namespace solvira.squatvr
{
	public class SliderInfo
	{
		public float DefaultValue;
	}
}
