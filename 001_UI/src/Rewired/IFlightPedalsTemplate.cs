/*
 * Controller template contract exposing three axes: a left pedal, a right pedal and a slide.
 */
namespace Rewired {
	public interface IFlightPedalsTemplate : IControllerTemplate {
		IControllerTemplateAxis leftPedal { get; }
		IControllerTemplateAxis rightPedal { get; }
		IControllerTemplateAxis slide { get; }
	}
}
