/*
 * Carries a command id, a boolean CMoFlag and a CMoBenchmarkType string.
 */
namespace NetworkDetectiveInspector.Dtos {
  public class MonitorFlaggerDto {
    public int CommandId { get; set; }
    public bool CMoFlag { get; set; }
    public string CMoBenchmarkType { get; set; }
  }
}
