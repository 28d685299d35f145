/*
 * Four optional float thresholds, low and high for both warning and alarm; a null level means that
 * threshold is not set.
 */
namespace Zenledor.VD_SCADA_VCSLib {
  public interface IRegionsConfig {
    float? LowAlarmLevel { get; }
    float? LowWarningLevel { get; }
    float? HighWarningLevel { get; }
    float? HighAlarmLevel { get; }
  }
}
