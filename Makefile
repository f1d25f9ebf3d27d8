# Builds the program, the stand-ins of the camera SDK and the updator library, and the tests,
# all into bin/, so that the program finds FlyCapture2Managed.dll and libUpdatorLib.so beside it.
BIN = bin
DEVICES ?= stubs/cameras.txt
XBUILD = xbuild /nologo /verbosity:minimal

all: $(BIN)/libUpdatorLib.so
	$(XBUILD) src/UpdatorGUI3.csproj

$(BIN)/libUpdatorLib.so: stubs/UpdatorLib/UpdatorLib.c
	mkdir -p $(BIN)
	gcc -shared -fPIC -O2 -Wall -o $@ $<

test: all
	$(XBUILD) tests/UpdatorGUI3.Tests.csproj
	xvfb-run -a nunit-console $(BIN)/UpdatorGUI3.Tests.dll -nologo -noshadow -xml=$(BIN)/TestResult.xml

# Starts the program on the stand-ins, on the user's display, or under Xvfb where there is none.
run: all
	if [ -n "$$DISPLAY" ]; then X=; else X="xvfb-run -a"; fi; \
	CAMERA_DEVICES=$(DEVICES) $$X mono $(BIN)/UpdatorGUI3.exe

clean:
	rm -rf $(BIN) src/obj stubs/FlyCapture2Managed/obj tests/obj

.PHONY: all test run clean
