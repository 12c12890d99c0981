/// <summary>
/// Asset quality levels, each tagged with an AssetQualityDirectory name; values follow declaration
/// order, so Low is 0, High 1 and Lowest 4, and comparing values does not rank quality.
/// </summary>
public enum AssetQuality {
	[AssetQualityDirectory("Low")]
	Low,
	[AssetQualityDirectory("High")]
	High,
	[AssetQualityDirectory("Medium")]
	Medium,
	[AssetQualityDirectory("SD")]
	SD,
	[AssetQualityDirectory("Lowest")]
	Lowest
}
