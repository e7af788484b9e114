// Stand-in for the host framework's data enumerations (DRAVEVIO.PCM.Data.EnumTypes), written from
// the package's callers: only the members the package names.
namespace DRAVEVIO.PCM.Data.EnumTypes
{
    /// <summary>
    /// Kinds of structure (tree) in a project.
    /// </summary>
    public enum DataStructureType
    {
        PluginDesign,
        Labelling,
        NodeTypeViewStructure,
        ClassHierarchyStructure,
        Unit,
        Network,
        CommunicationStructure,
        Plant,
        SACompoundObjectType,
        File,
        Bay
    }

    /// <summary>
    /// Kinds of data object; an object type reports one of these as its Type.
    /// </summary>
    public enum DataStructureObjectType
    {
        Unknown = 0,
        Project,
        Substation,
        VoltageLevel,
        Bay,
        IED,
        StationColumn,
        BayPlacedObject,
        ComputerNode,
        OPCServer,
        SPAFTNetwork,
        SPASubnetwork,
        Communication_Subnetwork,
        IEC61850Dongle,
        CT_VT,
        SPCD2D55,
        Rack,
        Server,
        LN,
        PRIMAIR_MC_IED_ACTIVATED,
        PRIMAIR_MC_IED_DEACTIVATED,
        IED_INSTANCE,
        Module = 406
    }
}
