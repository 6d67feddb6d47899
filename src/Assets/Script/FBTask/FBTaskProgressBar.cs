/*
 * Reads the text between "[pb]" and the next "[-]" as comma-separated fields: a description, then
 * either "%" and a percent or a current and a total count.
 */
using UnityEngine;

public class FBTaskProgressBar : FBTaskWidget {

	public UIProgressBar progressBar;
	public UILabel labelDesc;
	public UILabel labelProgress;
	
	public override void SetData( string content ) {

		try {


		if( string.IsNullOrEmpty( content ) ) {
			return;
		}


		if( !content.Contains( "[pb]" ) ) {
			return;
		}

		int index = content.IndexOf( "[pb]" );

		index += 4;

		if( content.Length <= index ) {
			return;
		}

		content = content.Substring( index );

		if( !content.Contains( "[-]" ) ) {
			return;
		}

		index = content.IndexOf( "[-]" );

		content = content.Substring( 0, index );

		if( !content.Contains( "," ) ) {
			return;
		}
			
		// "[pb]Kill,3,10[-]" gives "3/10" and value 0.3, while "[pb]Rate,%,45[-]" gives "45%" and
		// 0.45; fewer than three fields set only the description.
		string[] datas = Global.SplitString( content, ',' );

		if( datas.Length <= 0 ) {
			return;
		}

		labelDesc.text = "[deb608]" + datas[ 0 ] + "[-]";

		if( datas.Length <= 2 ) {
			return;
		}

		if( datas[ 1 ].Equals( "%" ) ) {

			int per = int.Parse( datas[ 2 ] );

			labelProgress.text = per + "%";
			progressBar.value = per / 100f;

		} else {
			
			labelProgress.text = "[00ff00]" + datas[ 1 ] + "/[-]" + datas[ 2 ];

			progressBar.value = float.Parse( datas[ 1 ] ) / float.Parse( datas[ 2 ] );
		}

		}
		catch( System.Exception e ) {
			
			// By this point content may already be cut down to the inner fields, so the log shows
			// the part that was reached.
			Debug.LogError( e.Message + "\n" + content );
		}
	}
}
