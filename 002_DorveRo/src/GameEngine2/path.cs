/*
 * Stores a slash-separated path string and its parts split on '/'. For a null or empty string,
 * pathComponents stays null.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Linq;

namespace GameEngine2
{
    public class path
    {
        public string stringPath;
        public List<string> pathComponents;

        public path(string stringPath)
        {
            this.stringPath = stringPath;

            if (stringPath != null && stringPath != string.Empty)
            {
                this.pathComponents = stringPath.Split('/').ToList();
            }
        }
    }
}
