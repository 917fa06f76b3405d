// Plain stand-in for the takeoff program's interface types (eTakeoff.Bridge.TakeoffInterface), which
// can't be had: only the members that pelriNex's conversions call.
using System.Collections.Generic;

namespace eTakeoff.Bridge.TakeoffInterface
{
    public class TakeoffVariable
    {
        public string Name { get; set; }
        public string Quantity { get; set; }
        public string Description { get; set; }
        public string UnitOfMeasurement { get; set; }

        public TakeoffVariable(string name, string quantity, string description, string unitOfMeasurement)
        {
            Name = name;
            Quantity = quantity;
            Description = description;
            UnitOfMeasurement = unitOfMeasurement;
        }
    }

    public class TakeoffObject
    {
        public string Id { get; set; }
        public string ProjectId { get; set; }
        public string ProjectName { get; set; }
        public string TypeId { get; set; }
        public string Description { get; set; }
        public List<TakeoffVariable> TakeoffVariableCollection { get; set; }

        public TakeoffObject(string id, string projectId, string projectName, string typeId, string description)
        {
            Id = id;
            ProjectId = projectId;
            ProjectName = projectName;
            TypeId = typeId;
            Description = description;
        }
    }

    public class TakeoffProject
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
