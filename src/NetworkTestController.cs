/*
 * Test handlers for networking: fetching an encrypted toy list, encrypting a sample string,
 * calling the user-data API, and syncing master tables in a coroutine. The sync fetches the table
 * list, then downloads and saves each table whose date moved forward, one request at a time, and
 * finally saves the list itself.
 */
using UnityEngine;
using System;
using Cymemex.Framework;
using System.Collections;
using App.Entity;

public class NetworkTestController : MonoBehaviour {
  public void OnConnectTestClick() {
    Debug.Log("通信！");
    var http = new Http();
    http.Connect("http://master.example/master.php?name=Toy", www => {
      if (www.error == null) {
        var crypt = new Crypt();
        // The response body is Base64 of ciphertext, so it is decoded to bytes, decrypted, then
        // read as UTF-8 JSON; when the request has an error nothing is assigned.
        var result = crypt.Decrypt(Convert.FromBase64String(www.text));
        var json = System.Text.Encoding.UTF8.GetString(result);
        Core.I.App.master.toys = Table<Toy>.InitWithJsonText<Toy>(json);
      }
    });
  }

  public void OnTest1Click() {
    var crypt = new Crypt();
    var text = "暗号化するテキスト!!!";
    var cipherBytes = crypt.Encrypt(System.Text.Encoding.UTF8.GetBytes(text));
    // Produces the same Base64-of-ciphertext form that OnConnectTestClick decodes.
    var base64 = Convert.ToBase64String(cipherBytes);
    Debug.Log(base64);
  }

  // オーナー情報
  public void OnUpdateUserData() {
    Debug.Log("通信！");
    Core.I.App.api.SendUserData((isSuccess) => {
      Debug.Log("通信完了！");
    });
  }
  public void OnGetUserData() {
    Debug.Log("通信！");
    Core.I.App.api.GetUserData((isSuccess) => {
      Debug.Log("通信完了！");
    });
  }

  // データ一覧の取得　テーブルの更新日時によって、不要なテーブルは取得しない　
  public void OnGetMasterData() {
    Debug.Log("通信！");
    StartCoroutine(GetMaster());
  }

  public IEnumerator GetMaster() {
    // 今ある最新のマスタテーブルを取得
    var currentMasterTables = Core.I.App.master.masterTables;
    // Flag set by each API callback; WaitWhile polls it every frame, so only one request is in
    // flight at a time and the coroutine goes on only after the callback runs.
    var isLoaded = false;

    // マスタテーブルを取得する
    Core.I.App.api.GetMasterData("MasterTable", (isSuccess, jsonObject) => {
      isLoaded = true;
    });
    //マスタデータが取れるまで待機
    yield return new WaitWhile(() => !isLoaded);

    // マスタテーブルの中身をチェック
    var table = Core.I.App.master.masterTables;
    for (var i = 0; i < table.Count; i++) {
      var item = table.GetByIndex(i);
      var newDate = DateTime.Parse(item.updateAt);
      // Rows are matched by index, not by name; a row past the end of the old list gets MinValue,
      // so with 3 old rows and 4 new ones the row at index 3 is always fetched.
      var oldDate = i < currentMasterTables.Count ? DateTime.Parse(currentMasterTables.GetByIndex(i).updateAt) : DateTime.MinValue;

      // マスタテーブルの更新日が新しくなっていたらマスタデータを更新する
      if (newDate > oldDate) {
        isLoaded = false;
        Debug.Log(item.name + " " + newDate + " / " + oldDate + " 更新が必要です");
        // データ取得と保存を行う
        Core.I.App.api.GetMasterData(item.name, (isSuccess, jsonObject) => {
          if (isSuccess) {
            Debug.Log(item.name + " を保存しました");
            Core.I.file.SaveText(item.name, jsonObject);
          }
          // Set even on failure, so a failed table is not saved but the loop still moves on to the
          // next row.
          isLoaded = true;
        });
        yield return new WaitWhile(() => !isLoaded);
      } else {
        Debug.Log(item.name + " " + newDate + " / " + oldDate);
      }
    }

    // マスタデータ取得・保存がすべて完了した時に、最新のマスタテーブルを保存
    var json = JsonUtility.ToJson(table, true);
    Core.I.file.SaveText(typeof(MasterTable).Name, json);
  }

  public void OnChangeSceneTitleClick() {
    Core.I.ChangeScene("Title");
  }
}
