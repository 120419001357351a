using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.LPE.Core.Protocols.ArtNet;
using QuataNex.RdmEmulator;
using Constants = QuataNex.Common.Protocols.E120.Constants;

namespace QuataNex.LPE.Core
{
    /// <summary>
    /// Builds nodes and RDM responders by template name. Node templates are one per node class; RDM templates are
    /// the classes carrying VirtualRdmResponder that can be added and that the licence edition allows.
    /// </summary>
    public static class TemplateManager
    {
        /// <summary>
        /// Art-Net OEM code for an unknown product.
        /// </summary>
        private const ushort OemUnknown = 0x00FF;

        private static readonly Dictionary<string, Func<INode>> nodeTemplates = new Dictionary<string, Func<INode>>
        {
            { "OC - Art-Net 3 Node", () => NewArtNetIII() },
            { "OC - Art-Net 4 Node", () => SetupFirstPorts(new ArtNetNode_IV(Constants.QuataNexEstaCode, OemUnknown, 4, true)) },
            { "OC - Art-Net 4 Plus Node", () => SetupFirstPorts(new ArtNetNode_IV_Plus(Constants.QuataNexEstaCode, OemUnknown, 2, true, true)) },
            { "OC - Art-Net 4 DE Node", () => SetupFirstPorts(new ArtNetNode_IV_DE(Constants.QuataNexEstaCode, OemUnknown, 4, true, true)) },
            { "OC - RDMnet Device", () => new RptDevice() },
            { "OC - RDMnet Gateway", () => new RptGateway("RPT Gateway", 4) },
        };

        private static Dictionary<string, Type> rdmTemplates = new Dictionary<string, Type>();

        /// <summary>
        /// Lists the RDM responder templates the current licence edition allows.
        /// </summary>
        public static void rebuildTemplateLists()
        {
            var templates = new Dictionary<string, Type>();
            foreach (var (type, attribute) in AddableRdmTemplates())
            {
                if (Licencing.IsLicenceTypeAllowed(attribute.LicenceType))
                    templates[attribute.TemplateName] = type;
            }
            rdmTemplates = templates;
        }

        private static IEnumerable<(Type, VirtualRdmResponderAttribute)> AddableRdmTemplates()
        {
            foreach (var type in typeof(TemplateManager).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(IEmulatedRdmDevice).IsAssignableFrom(t)))
            {
                var attribute = type.GetCustomAttribute<VirtualRdmResponderAttribute>(false);
                if (attribute != null && attribute.CanBeAdded)
                    yield return (type, attribute);
            }
        }

        /// <summary>
        /// Returns a new node built from the template, or null, with a warning, when no template has that name.
        /// </summary>
        public static INode GenerateNodeFromTemplate(string template)
        {
            if (template != null && nodeTemplates.TryGetValue(template, out var create))
                return create();
            Logging.MainApplicationLog.Warn($"No node made: there is no node template '{template}'.");
            return null;
        }

        /// <summary>
        /// Returns a new responder built from the template, or null, with a warning naming the reason, when the licence
        /// allows no template of that name.
        /// </summary>
        public static IEmulatedRdmDevice GenerateRdmResponderFromTemplate(string template)
        {
            if (template != null && rdmTemplates.TryGetValue(template, out var type))
                return (IEmulatedRdmDevice)Activator.CreateInstance(type);
            if (AddableRdmTemplates().Any(t => t.Item2.TemplateName == template))
                Logging.MainApplicationLog.Warn($"No responder made: the {Licencing.LicenceDetails.LicenceType} does not allow the responder template '{template}'.");
            else
                Logging.MainApplicationLog.Warn($"No responder made: there is no responder template '{template}'.");
            return null;
        }

        private static INode NewArtNetIII()
        {
            var node = new ArtNetNode_III_SingleBinding(Constants.QuataNexEstaCode, OemUnknown, true);
            for (byte port = 0; port < 4; port++)
                node.SetupPort(port, port);
            return node;
        }

        /// <summary>
        /// Implements the first output port of every binding, one universe each.
        /// </summary>
        private static INode SetupFirstPorts(VirtualArtNetNode node)
        {
            for (byte bind = 1; bind <= node.BindingCount; bind++)
                node.SetupPort(0, (ushort)(bind - 1), true, true, bind);
            return node;
        }
    }
}
