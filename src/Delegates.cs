/*
 * Declares the callback signatures shared across the game, covering input, menu transitions, shop
 * purchases, animations, transforms and world-object events. Each is a bare delegate type with no
 * behavior of its own. UnityEngine is imported for the Vector3 and GameObject types used in
 * several signatures.
 */
using UnityEngine;

public delegate void AccelerationDelegate(Vector3 acceleration);

public delegate void ActionDelegate();

/// <summary>
/// ActionDelegate, ActionDelegate&lt;T&gt; and ActionDelegate&lt;T, U&gt; can share one name
/// because C# tells delegate types apart by generic arity.
/// </summary>
public delegate void ActionDelegate<T>(T input);

public delegate void ActionDelegate<T, U>(T input1, U input2);

public delegate void BuyCurrencyDelegate(ShopPurchaseStatus status, int count, string price, int productIndex);

public delegate TOutput ConvertDelegate<TInput, TOutput>(TInput input);

public delegate void DialogDelegate(DialogWindow dialog, int button);

public delegate void MenuTransitionDelegate(string source, string destination);

public delegate void MoveSimulationFinish(bool successed);

public delegate void ObjectTransformDelegate(GameObject obj);

public delegate void PressDelegate(Press[] p);

public delegate void SceneLoadingDelegate(Scene oldScene, Scene newScene);

public delegate void SetIndependentObjectsFinish();

public delegate void SleepAnimationDelegate(tk2dSprite sprite, int animationId);

public delegate void SuccessDelegate(bool succeeded, object errorDescription);

/// <summary>
/// Unlike the non-generic SuccessDelegate, whose second argument is an untyped error description,
/// this form passes a value of type T.
/// </summary>
public delegate void SuccessDelegate<T>(bool succeeded, T obj);

public delegate void SuccessedDelegate(bool successed);

public delegate void TankAnimationDelegate(TankAnimationType tankAnimationType);

public delegate void TearsAnimationDelegate(int animationId);

public delegate void TransformExecutionDelegate(int id, GameObject obj, ITransform transform, TransformEventType t);

public delegate void TreeAnimationDelegate();

public delegate void VictoryDefeatAnimationDelegate(bool victory);

public delegate void WorldObjectActionDelegate(WorldObject worldObject);
