/*
 * Serializable data carriers for takeoff objects and projects. Public setters and parameterless
 * constructors let JavaScriptSerializer build and read them. Internal converters map them to the
 * bridge library's TakeoffObject and TakeoffProject types.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using eTakeoff.Bridge.TakeoffInterface;

namespace pelriNex
{
  [Serializable]
  public class AssembleTakeoffObject
  {
    internal const string _InsightTakeoffData = "InsightTakeoffData";

    public string               Description { get; set; }
    public string               ErrorInfo { get; set; }
    public string               Id { get; set; }
    public bool                 IsValid { get; set; }
    public string               ProjectId { get; set; }
    public string               ProjectName { get; set; }
    public List<AssembleTakeoffVariable>   TakeoffVariableCollection { get; set; }
    public string               TypeId { get; set; }

    public AssembleTakeoffObject() { }

    public AssembleTakeoffObject(string id,
                          string projectId,
                          string projectName,
                          string typeId,
                          string description)
    {
      Id          = id;
      ProjectId   = projectId;
      ProjectName = projectName;
      TypeId      = typeId;
      Description = description;
    }
                                                                                          
    /// <summary>
    /// Copies the scalar fields and converts each variable into a new list. The five-argument
    /// constructor leaves TakeoffVariableCollection null, and calling this then throws
    /// NullReferenceException.
    /// </summary>
    internal TakeoffObject ConvertToTakeoffObject()
    {
      var to = new TakeoffObject(Id, ProjectId, ProjectName, TypeId, Description);
      to.TakeoffVariableCollection = new List<TakeoffVariable>();
      TakeoffVariableCollection.ForEach(tv => to.TakeoffVariableCollection.Add(tv.ConvertToTakeoffVariable()));

      return to;
    }
  }

  [Serializable]
  public class AssembleTakeoffProject
  {
    public string Id { get; set; }
    public string Name { get; set; }

    public AssembleTakeoffProject(){}

    public AssembleTakeoffProject(string id, string name)
    {
      Id = id;
      Name = name;
    }


    /// <summary>
    /// Copies only Id and Name into a new TakeoffProject.
    /// </summary>
    internal TakeoffProject ConvertToTakeoffProject()
    {
      return new TakeoffProject() { Id = Id, Name = Name };
    }
  }
}
