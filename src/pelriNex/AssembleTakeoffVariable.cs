/*
 * Serializable takeoff variable holding name, quantity, description and unit. It converts into the
 * bridge library's TakeoffVariable, which receives those four fields but not Index or
 * DisplayString. Quantity stays a string throughout.
 */
using eTakeoff.Bridge.TakeoffInterface;

namespace pelriNex
{
  [System.Serializable]
  public class AssembleTakeoffVariable
  {
    public string Description { get; set; }
    public string DisplayString { get; set; }
    public int    Index { get; set; }
    public string Name { get; set; }
    public string Quantity { get; set; }
    public string UnitOfMeasurement { get; set; }

    public AssembleTakeoffVariable(){}

    /// <summary>
    /// A unit left out becomes an empty string, not null.
    /// </summary>
    public AssembleTakeoffVariable(string name, string quantity, string description, string unitOfMeasurement = "")
    {
      Name = name;
      Quantity = quantity;
      Description = description;
      UnitOfMeasurement = unitOfMeasurement;
    }
                                                                                          
    internal TakeoffVariable ConvertToTakeoffVariable()
    {
      return new TakeoffVariable(Name, Quantity, Description, UnitOfMeasurement);
    }
  }
}
