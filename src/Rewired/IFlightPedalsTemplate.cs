/*
 * Rewired controller template exposing two pedal axes and a slide axis.
 */
namespace Rewired
{
    public interface IFlightPedalsTemplate : IControllerTemplate
    {
        IControllerTemplateAxis leftPedal { get; }

        IControllerTemplateAxis rightPedal { get; }

        IControllerTemplateAxis slide { get; }
    }
}
