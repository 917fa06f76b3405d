/// <summary>
/// Holds the license key passed in when the shared HPS World is created.
/// </summary>
public class HOOPS_LICENSE
{
    public static readonly string KEY = "YOUR_HOOPS_LICENSE_KEY";
}

public class VISUALIZE_LICENSE: HOOPS_LICENSE
{

}
