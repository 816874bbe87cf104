using UnityEngine;

/// <summary>
/// Scene root of the board: holds the prefabs of jewels, fields, projectiles, star parts and score
/// labels, and registers itself with GameLevelController.
/// </summary>
public class PlayArea : MonoBehaviour
{
	public JewelManager jewelPrefab;
	public FieldManager fieldPrefab;
	public WeaponBombManager weaponBombPrefab;
	public StarBombPartManager starBombPartManager;
	public FlyScoreManager flyScorePrefab;
	public Transform fieldsHolder;
	public UIPanel playAreaPanel;
	public TutorialPanelManager tutorialsManager;
	public AmuletManager amuletManager;
	public WeaponManager weaponManager;

	[HideInInspector]
	public Vector3 areaCenter;

	private void Awake()
	{
		playAreaPanel.enabled = false;
		GameLevelController.Instance.playArea = this;
	}

	/// <summary>
	/// Centres the board on the play area's origin; field (x, y) sits at (x, -y) * fieldSize.
	/// </summary>
	public void FixPosition()
	{
		LevelMap levelMap = JewelsController.Instance.levelMap;
		float fieldSize = GameLevelController.Instance.fieldSize;
		Vector3 pos = transform.localPosition;
		pos.x = -(levelMap.mapWidth - 1) * fieldSize * 0.5f;
		pos.y = (levelMap.mapHeight - 1) * fieldSize * 0.5f;
		transform.localPosition = pos;
		areaCenter = new Vector3(-pos.x, -pos.y, -2f);
	}

	public void ShowScores(Vector3 position, int scores)
	{
		FlyScoreManager fly = flyScorePrefab.Spawn();
		fly.transform.parent = transform;
		fly.transform.localScale = Vector3.one;
		fly.transform.localPosition = new Vector3(position.x, position.y, -3f);
		fly.label.text = scores.ToString();
		fly.Fly();
	}
}
