/*
 * Builds a log text from a WWWErrorException: raw message, then status code only when a response
 * exists, then each response header as key:value.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using App.UI;
using Cymemex.Framework;

public static class WWWErrorExceptionExtensions {

  public static string CreateLog(this WWWErrorException self) {
		var sb = new StringBuilder();
		sb.AppendLine(self.RawErrorMessage);
		if (self.HasResponse) {
			sb.AppendLine(string.Empty + self.StatusCode);
		}
		foreach(var pair in self.ResponseHeaders) {
			sb.AppendLine(pair.Key + ":" + pair.Value);
		}
    return sb.ToString();
  }
}
