namespace DhtWmc.Code
{
    /// <summary>
    /// Indicates the state of the left panel of the skin
    /// </summary>
    public class ViewStateLeftPanel
    {
    }
}
