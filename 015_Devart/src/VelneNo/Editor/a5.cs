using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;

namespace VelneNo.Editor
{
	/// <summary>
	/// The gutter of the editor view (GutterControl): line numbers, bookmarks, outlining marks.
	/// </summary>
	internal interface a5
	{
		void a();
		void a(IGraphicsContext A_0, Rectangle A_1, int A_2);
		void a(bool A_0);
		void a(int A_0);
		Pen aa();
		Color ab();
		Color ac();
		bool ad();
		Rectangle ae();
		int af();
		int ag();
		int ah();
		Color ai();
		Color aj();
		StringAlignment ak();
		int al();
		int am();
		RenderFlags an();
		ImageList ao();
		int ap();
		int aq();
		bool ar();
		bool at();
		Color au();
		Color av();
		int aw();
		Color ax();
		Color ay();

		Color @as();
		string az();
		void b();
		void b(bool A_0);
		void b(int A_0);
		void c();
		void c(bool A_0);
		void c(int A_0);
		void d();
		void d(int A_0);
		void e();
		void e(int A_0);
		void f();
		void f(int A_0);
		void g();
		void g(int A_0);
		void h();
		void h(int A_0);
		void i();
		void i(int A_0);
		void j();
		void k();
		void l();
		void m();
		void n();
		void o();
		void p();
		void q();
		void r();
		void s();
		void t();
		void u();
		void v();
		void w();
		void x();
		int y();
		Brush z();

		void a(a5 A_0);
		void a(RenderFlags A_0);
		void a(Color A_0);
		void b(Color A_0);
		void c(Color A_0);
		void d(Color A_0);
		void f(Color A_0);
		void g(Color A_0);
	}
}
