using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TweenAndPoolTests : GameTest
	{
		[Fact]
		public void MoveToCallsItsPrivateOncompleteByNameOnceTheTimeIsUp()
		{
			FlyProbe prefab = new GameObject("FlyScore").AddComponent<FlyProbe>();
			FlyProbe label = prefab.Spawn();
			label.transform.localPosition = new Vector3(10f, 20f, 0f);
			label.Fly(1.2f);

			Engine.Run(1f);
			Assert.Null(label.finishedWith);
			Assert.True(label.gameObject.activeSelf);
			Assert.True(label.GetComponent<iTween>() != null);
			Assert.True(label.transform.localPosition.y > 20f && label.transform.localPosition.y < 170f);

			Engine.Run(0.3f);
			Assert.Same(label.gameObject, label.finishedWith);
			Assert.Equal(170f, label.transform.localPosition.y);
			Assert.False(label.gameObject.activeSelf);
			Assert.True(label.GetComponent<iTween>() == null);
		}

		[Fact]
		public void SpawnReusesARecycledCopyActiveAndBackAtThePrefabPlace()
		{
			FlyProbe prefab = new GameObject("FlyScore").AddComponent<FlyProbe>();
			prefab.CreatePool(1);
			FlyProbe first = prefab.Spawn();
			first.Fly(0.5f);
			FlyProbe second = prefab.Spawn();
			Assert.NotSame(first, second);

			Engine.Run(1f);
			FlyProbe again = prefab.Spawn();

			Assert.Same(first, again);
			Assert.True(again.gameObject.activeSelf);
			Assert.Equal(prefab.transform.localPosition, again.transform.localPosition);
		}
	}
}
