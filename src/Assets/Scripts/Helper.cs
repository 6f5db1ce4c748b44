/*
 * Static helpers: face a 2D object toward a point, shuffle a list in place, count an enum's
 * values.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Assets.Scripts {
    public static class Helper {
        /// <summary>
        /// Rotates about z so local up faces the target; Atan2 measures from +x, so 90 is
        /// subtracted. Example: a target straight below gives -90, so the rotation is -180.
        /// </summary>
        public static void LookAt2D(GameObject go, Vector2 target) {
            Vector2 dir = (target - (Vector2)go.transform.position).normalized;
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            go.transform.rotation = Quaternion.Euler(0, 0, angle - 90);
        }

        /// <summary>
        /// Fisher-Yates shuffle of the list itself, which is also returned; int Range excludes its
        /// upper bound, so each picked index stays valid.
        /// </summary>
        public static List<T> GetShuffledList<T>(List<T> myList) {
            if (myList == null) {
                return null;
            }

            if (myList.Count <= 0) {
                return myList;
            }

            for (int i = 0; i < myList.Count; i++) {
                int randomIndex = UnityEngine.Random.Range(i, myList.Count);
                if (randomIndex == i) {
                    continue;
                }

                var temp = myList[randomIndex];
                myList[randomIndex] = myList[i];
                myList[i] = temp;
            }

            return myList;
        }

        public static int GetEnmuLength<T>(T myEnum) {
            Type enumType = typeof(T);
            if (!enumType.IsEnum) {
                return -1;
            }

            return Enum.GetValues(enumType).Length;
        }
    }
}
