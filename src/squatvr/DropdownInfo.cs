namespace solvira.squatvr
{
	public class DropdownInfo
	{
		public int IndexSelected;
	}
}
