using UnityEngine;

// Defines the source of the projectile, allowing the player to differentiate between the player's and enemies' projectiles
public enum ProjectileSource {PlayerProjectile, EnemyProjectile};
